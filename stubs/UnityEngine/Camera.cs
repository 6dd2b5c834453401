// Stand-in for Unity's camera: a perspective projection from its transform and the Screen's size; it renders nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        private const float fieldOfView = 60;

        // The enabled camera tagged "MainCamera" on an active object.
        public static Camera main => GameObject.all.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        private float TanHalfFov => (float)Math.Tan(fieldOfView * Math.PI / 360);
        private float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 screenPoint)
        {
            float u = (screenPoint.x / Screen.width * 2 - 1) * TanHalfFov * Aspect;
            float v = (screenPoint.y / Screen.height * 2 - 1) * TanHalfFov;
            Quaternion r = transform.rotation;
            return new Ray(transform.position, r * new Vector3(u, v, 1));
        }

        // Pixels from the bottom left, and the depth in front of the camera as z.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.rotation.Inverse() * (position - transform.position);
            float u = local.x / (local.z * TanHalfFov * Aspect);
            float v = local.y / (local.z * TanHalfFov);
            return new Vector3((u + 1) / 2 * Screen.width, (v + 1) / 2 * Screen.height, local.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position) =>
            new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
    }
}
