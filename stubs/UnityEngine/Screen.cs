// Stand-in for the Unity engine.
namespace UnityEngine
{
    // A fixed window with no display behind it.
    public static class Screen
    {
        private static int sm_width = 1280;
        private static int sm_height = 720;

        public static int width
        {
            get { return sm_width; }
        }

        public static int height
        {
            get { return sm_height; }
        }

        public static float dpi
        {
            get { return 96f; }
        }

        public static bool fullScreen { get; set; }

        public static bool showCursor { get; set; } = true;

        public static bool lockCursor { get; set; }

        public static int sleepTimeout { get; set; }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static bool autorotateToPortrait { get; set; }

        public static bool autorotateToPortraitUpsideDown { get; set; }

        public static bool autorotateToLandscapeLeft { get; set; } = true;

        public static bool autorotateToLandscapeRight { get; set; } = true;

        public static Resolution currentResolution
        {
            get
            {
                Resolution r = new Resolution();
                r.width = sm_width;
                r.height = sm_height;
                return r;
            }
        }

        public static Resolution[] resolutions
        {
            get { return new Resolution[] { currentResolution }; }
        }

        public static Resolution[] GetResolution
        {
            get { return resolutions; }
        }

        /// <summary>
        /// Width and height change at once, while in Unity the switch happens only after the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            sm_width = width;
            sm_height = height;
            fullScreen = fullscreen;
        }
    }
}
