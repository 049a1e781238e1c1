// Stand-in for Unity's Camera: projection between world points and screen pixels (perspective
// from fieldOfView, or orthographic from orthographicSize) over the device's screen size.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        /// <summary>
        /// Unity's aspect can be set and follows the camera's viewport rect; here it is read-only
        /// and always taken from the full Screen size.
        /// </summary>
        public float aspect { get { return Screen.width / (float)Screen.height; } }

        float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = orthographic ? 1f : p.z;
            float hh = HalfHeight(depth);
            if (hh == 0) hh = 1e-6f;
            return new Vector3((p.x / (hh * aspect) + 1f) * 0.5f * Screen.width, (p.y / hh + 1f) * 0.5f * Screen.height, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(orthographic ? 1f : position.z);
            float x = (position.x / Screen.width * 2f - 1f) * hh * aspect;
            float y = (position.y / Screen.height * 2f - 1f) * hh;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>With no camera the canvas is an overlay, whose world units are screen pixels.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}
