// Stand-in for Unity's Camera, Collider, BoxCollider and Rigidbody (UnityEngine): projection between the world
// and the screen from the camera's transform, field of view and the screen; ray casts against boxes.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic;
        public float orthographicSize { get; set; } = 1f;

        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                // No tag is checked here. Unity's Camera.main returns only an enabled camera
                // tagged MainCamera.
                foreach (GameObject root in PlayerLoop.roots.ToArray())
                    foreach (Camera c in root.GetComponentsInChildren<Camera>())
                        if (c.enabled) return c;
                return null;
            }
        }

        Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
        float halfHeight(float depth) { return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Rect r = pixelRect;
            float h = halfHeight(local.z), w = h * r.width / r.height;
            return new Vector3(r.x + r.width * 0.5f * (1f + local.x / w), r.y + r.height * 0.5f * (1f + local.y / h), local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect r = pixelRect;
            float h = halfHeight(1f), w = h * r.width / r.height;
            float x = (position.x - r.x) / r.width * 2f - 1f, y = (position.y - r.y) / r.height * 2f - 1f;
            if (orthographic)
                return new Ray(transform.position + transform.rotation * new Vector3(x * w, y * h, 0f), transform.forward);
            return new Ray(transform.position, transform.rotation * new Vector3(x * w, y * h, 1f));
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>
        /// The base collider never reports a hit here, so only BoxCollider answers ray casts.
        /// Unity's Collider.Raycast tests every collider shape.
        /// </summary>
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }

        /// <summary>The ray against the box, in the box's space, the hit given back in world space.</summary>
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
            Vector3 min = center - extents, max = center + extents;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            }
            float t = tMin >= 0f ? tMin : tMax;
            if (tMin > tMax || t < 0f || t > distance) return false;
            hitInfo.point = ray.GetPoint(t);
            hitInfo.distance = t;
            return true;
        }
    }

    public sealed class Rigidbody : Component
    {
        /// <summary>
        /// Only the flag is kept and no body is simulated, unlike Unity's Rigidbody.
        /// </summary>
        public bool freezeRotation;
    }
}
