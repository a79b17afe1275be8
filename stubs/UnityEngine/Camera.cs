// Stand-in for outside code: UnityEngine.Camera of the Unity engine: no rendering, only its perspective
// projection between the screen and the world.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The vertical field of view in degrees.</summary>
        const float FieldOfView = 60f;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.LiveObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }

        float TanHalf => (float)Math.Tan(FieldOfView * Mathf.Deg2Rad * 0.5f);
        static float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (2f * position.x / Screen.width - 1f) * TanHalf * Aspect;
            float y = (2f * position.y / Screen.height - 1f) * TanHalf;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (Math.Abs(local.z) < 1e-6f) return new Vector3(0f, 0f, local.z);
            return new Vector3((local.x / (local.z * TanHalf * Aspect) + 1f) * 0.5f * Screen.width,
                (local.y / (local.z * TanHalf) + 1f) * 0.5f * Screen.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (2f * position.x / Screen.width - 1f) * TanHalf * Aspect * position.z;
            float y = (2f * position.y / Screen.height - 1f) * TanHalf * position.z;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }
    }
}
