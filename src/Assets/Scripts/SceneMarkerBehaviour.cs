/*
 * Each frame, turns the marker to the main camera's rotation with roll removed, then spins or
 * resets the child icon by the highlighted flag.
 */
using UnityEngine;

public class SceneMarkerBehaviour : MonoBehaviour
{
    private SceneIconBehaviour sceneIcon;
    private bool highlighted;

    public SceneMarkerBehaviour()
    {

    }

    public void SetHighlighted(bool highlighted)
    {
        this.highlighted = highlighted;
    }

    void Start()
    {
        sceneIcon = GetComponentInChildren<SceneIconBehaviour>();
    }

    void Update()
    {
        // Dropping z keeps the marker upright when the camera rolls.
        Vector3 angles = Camera.main.transform.rotation.eulerAngles;
        angles.z = 0;
        transform.rotation = Quaternion.identity;
        transform.Rotate(angles);

        if (highlighted)
        {
            sceneIcon.RotateIcon();
        }
        else
        {
            sceneIcon.ResetRotation();
        }
    }
}
