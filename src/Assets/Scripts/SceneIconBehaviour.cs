/*
 * Spins its object about the local up axis once per call from the marker and sets the mesh
 * texture.
 */
using UnityEngine;

public class SceneIconBehaviour : MonoBehaviour
{
    private float angle = 0;

    public SceneIconBehaviour()
    {

    }

    public void SetTexture(Texture texture)
    {
        if (texture == null)
        {
            return;
        }
        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer != null)
        {
            meshRenderer.material.mainTexture = texture;
        }
    }

    public void RotateIcon()
    {
        // Angle counts seconds, so the icon turns 150 degrees per second.
        transform.localEulerAngles = Vector3.up * (angle % 360) * 150;
        angle += Time.deltaTime;
    }

    public void ResetRotation()
    {
        transform.localRotation = Quaternion.identity;
        angle = 0;
    }
}
