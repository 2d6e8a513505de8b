// Stand-in for the Unity engine.
namespace UnityEngine
{
    // No keyboard, mouse or touch screen: nothing is ever pressed.
    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        /// <summary>
        /// Any axis name gives 0 here, while Unity throws an ArgumentException for an axis not set
        /// up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return 0f;
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }

        public static void ResetInputAxes()
        {
        }
    }
}
