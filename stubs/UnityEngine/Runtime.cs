// Stand-in for the Unity engine (UnityEngine): Resources, Application, Time, Input, Debug, SceneManager.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Engine.assets.TryGetValue(path, out var a) ? a : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Application
    {
        // The setter is the host's interface: Unity derives this from the install location.
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        public static void Quit() => Engine.quitRequested = true;
    }

    public static class Time
    {
        public static float deltaTime => Engine.FrameTime;
    }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.pointer;
        public static bool GetMouseButton(int button) => Engine.buttons[button];
        public static bool GetMouseButtonDown(int button) => Engine.buttonsDown[button];
        public static bool GetMouseButtonUp(int button) => Engine.buttonsUp[button];

        // "Mouse X"/"Mouse Y": pointer movement since the previous frame times 0.1 (Unity's default sensitivity).
        public static float GetAxis(string axisName)
        {
            if (Engine.frameAxes.TryGetValue(axisName, out float v)) return v;
            if (axisName == "Mouse X") return Engine.pointerDelta.x * 0.1f;
            if (axisName == "Mouse Y") return Engine.pointerDelta.y * 0.1f;
            return 0;
        }
    }

    public static class Debug
    {
        static string Text(object message) => message?.ToString() ?? "Null";
        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        public static void LogError(object message) => Console.Out.WriteLine("[Error] " + Text(message));
        public static void Assert(bool condition) { if (!condition) Console.Out.WriteLine("[Assert] Assertion failed"); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the current frame (or at the start of the next one).
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
