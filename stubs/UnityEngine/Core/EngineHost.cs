// Stand-in for the Unity engine's player: the host side that stubs/Player and the tests drive (frames,
// scene table, data folder, log, input).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        static float s_FrameTime = 1f / 30f;
        static string s_DataPath = Path.Combine(Path.GetTempPath(), "EngineHostData");

        /// <summary>Time.deltaTime of each frame, in seconds (1/30 by default).</summary>
        public static float FrameTime { get { return s_FrameTime; } set { s_FrameTime = value; } }

        /// <summary>Application.persistentDataPath; the PlayerPrefs file is kept there.</summary>
        public static string DataPath
        {
            get { return s_DataPath; }
            set { s_DataPath = value; PlayerPrefs.Reset(); }
        }

        /// <summary>The scene table: called with (scene name, additive) when a scene load is due; it creates
        /// that scene's root scripts.</summary>
        public static Action<string, bool> SceneLoader;

        /// <summary>Set by Application.Quit: the host's loop ends.</summary>
        public static bool QuitRequested;

        /// <summary>Application.internetReachability.</summary>
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Every line written by Debug, with its level ("Log: ", "Warning: ", "Error: ", "Exception: ").</summary>
        public static readonly List<string> Log = new List<string>();

        public static event Action<string> LogWritten;

        internal static void Write(string line)
        {
            Log.Add(line);
            Action<string> handler = LogWritten;
            if (handler != null) handler(line);
        }

        /// <summary>A fresh world: no objects, no coroutines, Time at 0, log and input cleared, PlayerPrefs
        /// read again from the file on next use, no quit request.</summary>
        public static void Reset()
        {
            World.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            Physics.Reset();
            Shader.Reset();
            PlayerPrefs.Reset();
            Log.Clear();
            QuitRequested = false;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>Runs one frame: Start of new scripts, FixedUpdate steps, Update, coroutines and Invoke,
        /// LateUpdate, end-of-frame coroutines, then the destruction of what was marked and due scene loads.</summary>
        public static void Step()
        {
            Time.Advance(s_FrameTime);
            World.Phase = FramePhase.Start;
            World.RunStarts();
            World.Phase = FramePhase.Fixed;
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1E-6)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    World.SendFrameMessage("FixedUpdate");
                    Physics.ContactStep();
                    Coroutines.s_FixedSteps++;
                    Coroutines.ResumeFixed();
                }
                finally { Time.s_InFixedStep = false; }
            }
            World.Phase = FramePhase.Update;
            World.SendFrameMessage("Update");
            World.Phase = FramePhase.Coroutines;
            Coroutines.ResumeAfterUpdate();
            Coroutines.RunInvokes();
            Animation.AdvanceAll(Time.deltaTime);
            ParticleSystem.AdvanceAll(Time.deltaTime);
            World.Phase = FramePhase.Late;
            World.SendFrameMessage("LateUpdate");
            World.Phase = FramePhase.EndOfFrame;
            Coroutines.ResumeEndOfFrame();
            World.Phase = FramePhase.Destroy;
            World.DestroyDue();
            World.RunLoads();
            Input.EndFrame();
            World.Phase = FramePhase.Idle;
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Steps until done() holds (checked before each frame) or maxFrames have run; true when it holds.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        /// <summary>The device sends the app to the background (true) or brings it back (false): every script on an
        /// active object gets OnApplicationPause(paused).</summary>
        public static void Pause(bool paused)
        {
            World.SendToAll("OnApplicationPause", paused);
        }

        /// <summary>Input.mousePosition, in screen pixels.</summary>
        public static Vector3 MousePosition { get { return Input.s_MousePosition; } set { Input.s_MousePosition = value; } }

        /// <summary>The touches Input reports this frame.</summary>
        public static List<Touch> Touches { get { return Input.s_Touches; } }

        /// <summary>Holds or releases a mouse button; GetMouseButtonDown/Up see the change until the frame ends.</summary>
        public static void SetMouseButton(int button, bool down) { Set("mouse" + button, down); }

        public static void SetKey(KeyCode key, bool down) { Set("key" + (int)key, down); }

        /// <summary>Holds or releases a virtual button (Input.GetButtonDown/Up).</summary>
        public static void SetButton(string buttonName, bool down) { Set("button:" + buttonName, down); }

        /// <summary>The value Input.GetAxis gives for the axis.</summary>
        public static void SetAxis(string axisName, float value) { Input.s_Axes[axisName] = value; }

        static void Set(string id, bool down)
        {
            if (down) Input.s_Down.Add(id); else Input.s_Down.Remove(id);
        }
    }
}
