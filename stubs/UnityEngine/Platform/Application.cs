// Stand-in for the Unity engine's Application: the device (Android), scene loading through EngineHost's scene
// table, quitting, URLs and paths.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        NaCl = 12
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        static string s_LoadedLevelName = "";
        static int s_TargetFrameRate = -1;

        internal static void Reset()
        {
            s_LoadedLevelName = "";
            s_TargetFrameRate = -1;
        }

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }
        public static int targetFrameRate { get { return s_TargetFrameRate; } set { s_TargetFrameRate = value; } }

        public static string persistentDataPath { get { return EngineHost.DataPath; } }
        public static string dataPath { get { return EngineHost.DataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(EngineHost.DataPath, "StreamingAssets"); } }

        /// <summary>The name of the last scene loaded by LoadLevel.</summary>
        public static string loadedLevelName { get { return s_LoadedLevelName; } }

        /// <summary>At the end of the frame: destroys the current scene's objects, then loads the named scene.</summary>
        public static void LoadLevel(string name) { Load(name, false, null); }

        /// <summary>At the end of the frame: loads the named scene beside the current one.</summary>
        public static void LoadLevelAdditive(string name) { Load(name, true, null); }

        /// <summary>At the end of the frame: loads the named scene beside the current one.</summary>
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            AsyncOperation op = new AsyncOperation();
            Load(levelName, true, op);
            return op;
        }

        static void Load(string name, bool additive, AsyncOperation op)
        {
            World.QueueLoad(() =>
            {
                if (!additive)
                {
                    World.DestroyScene();
                    s_LoadedLevelName = name;
                    Time.s_LevelLoadTime = Time.s_Time;
                }
                if (EngineHost.SceneLoader != null) EngineHost.SceneLoader(name, additive);
                else Debug.LogError("Scene '" + name + "' couldn't be loaded: the host has no scene table.");
                if (op != null) op.m_IsDone = true;
            });
        }

        /// <summary>Ends the host's loop (EngineHost.QuitRequested).</summary>
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }
}
