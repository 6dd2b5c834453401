/*
 * Flattens a building to zero height or grows it back over one second by changing its y scale. The
 * full height is read from the y scale on the first Flatten or DoExtrudeAnimation call and then
 * kept, so every later extrusion grows back to that value.
 */
using System;
using UnityEngine;

public class BuildingBehaviour : MonoBehaviour
{
    private static readonly float EXTRUDE_TIME = 1.0f;

    public bool isDynamic;

    private float fullHeight = -1;
    private bool extruding;

    public void Flatten()
    {
        SaveFullHeight();
        extruding = false;
        SetHeight(0);
    }

    public void DoExtrudeAnimation()
    {
        SaveFullHeight();
        extruding = true;
    }

    void Update()
    {
        if (extruding)
        {
            // Each frame adds fullHeight × deltaTime / 1 s, capped at the full height; a height of
            // 30 with 0.05 s frames grows by 1.5 per frame, taking 20 frames.
            SetHeight(Math.Min(transform.localScale.y + fullHeight * Time.deltaTime / EXTRUDE_TIME, fullHeight));
            extruding = transform.localScale.y < fullHeight;
        }
    }

    private void SaveFullHeight()
    {
        if (fullHeight < 0)
        {
            fullHeight = transform.localScale.y;
        }
    }

    private void SetHeight(float height)
    {
        Vector3 scale = transform.localScale;
        scale.y = height;
        transform.localScale = scale;
    }
}
