/*
 * Holds one map scene's data and coordinates, and applies unlock, highlight and completed state to
 * its buildings, child marker and child icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SceneObjectBehaviour : MonoBehaviour
{
    public int moduleNumber;
    public int sceneNumber;
    public string displayName;
    public float longitude;
    public float latitude;

    public List<BuildingBehaviour> buildings;

    public SceneObjectBehaviour()
    {
    }

    /// <summary>
    /// When unlocking, each building starts its extrude animation and then the object is shown.
    /// When locking, each building is flattened before the object is hidden. A null list skips the
    /// buildings.
    /// </summary>
    public void SetUnlocked(bool unlocked)
    {
        if (buildings != null)
        {
            foreach (var building in buildings)
            {
                if (unlocked)
                {
                    building.DoExtrudeAnimation();
                }
                else
                {
                    building.Flatten();
                }
            }
        }

        gameObject.SetActive(unlocked);
    }

    /// <summary>
    /// Passes the flag to the first SceneMarkerBehaviour found on this object or its children,
    /// which rotates the icon while the flag is set.
    /// </summary>
    public void SetHighlighted(bool highlighted)
    {
        GetComponentInChildren<SceneMarkerBehaviour>().SetHighlighted(highlighted);
    }

    public void SetCompleted(bool isCompleted)
    {
        // Does nothing if no icon is found.
        SceneIconBehaviour sceneIcon = GetComponentInChildren<SceneIconBehaviour>();
        if (sceneIcon != null)
        {
            Sprite sprite = null;
            if (isCompleted)
            {
                // Change scene icon to "reenter" / "revisit"
                sprite = Resources.Load<Sprite>("Sprites/Re-enter");
            }
            else
            {
                // Change scene icon to "enter"
                sprite = Resources.Load<Sprite>("Sprites/Enter");
            }
            // The icon's material takes the sprite's whole texture, not just the sprite's own
            // region.
            sceneIcon.SetTexture(sprite.texture);
        }
    }
}
