// Stand-in for the Unity engine.
namespace UnityEngine
{
    // A pinhole camera on its transform: points map to the screen through its field of view.
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        private float Aspect
        {
            get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformDirection(position - transform.position);
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (local.z == 0f)
            {
                return new Vector3(0.5f, 0.5f, 0f);
            }
            float x = local.x / (local.z * h * Aspect);
            float y = local.y / (local.z * h);
            return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (position.x / Mathf.Max(1, Screen.width) * 2f - 1f) * h * Aspect;
            float y = (position.y / Mathf.Max(1, Screen.height) * 2f - 1f) * h;
            // The ray starts at the camera's position, not on the near clip plane as in Unity.
            return new Ray(transform.position, transform.TransformDirection(new Vector3(x, y, 1f)));
        }
    }
}
