// Stand-in for the Unity engine's Screen: a 1280 x 720 device screen that turns with its orientation settings.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class Screen
    {
        /// <summary>The way the device is held now; never AutoRotation.</summary>
        static ScreenOrientation s_Device;

        internal static void Reset()
        {
            s_Device = ScreenOrientation.LandscapeLeft;
            autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
        }

        static Screen() { Reset(); }

        static bool Portrait { get { return s_Device == ScreenOrientation.Portrait || s_Device == ScreenOrientation.PortraitUpsideDown; } }

        public static int width { get { return Portrait ? 720 : 1280; } }
        public static int height { get { return Portrait ? 1280 : 720; } }

        /// <summary>Reads the current orientation. Setting a fixed one turns the screen; AutoRotation keeps the
        /// current one when the autorotateTo flags allow it, else turns to the first allowed one.</summary>
        public static ScreenOrientation orientation
        {
            get { return s_Device; }
            set
            {
                if (value != ScreenOrientation.AutoRotation) { if (value != ScreenOrientation.Unknown) s_Device = value; return; }
                if (Allowed(s_Device)) return;
                foreach (ScreenOrientation o in new[] { ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight, ScreenOrientation.Portrait, ScreenOrientation.PortraitUpsideDown })
                    if (Allowed(o)) { s_Device = o; return; }
            }
        }

        static bool Allowed(ScreenOrientation o)
        {
            switch (o)
            {
                case ScreenOrientation.Portrait: return autorotateToPortrait;
                case ScreenOrientation.PortraitUpsideDown: return autorotateToPortraitUpsideDown;
                case ScreenOrientation.LandscapeLeft: return autorotateToLandscapeLeft;
                default: return autorotateToLandscapeRight;
            }
        }

        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }
}
