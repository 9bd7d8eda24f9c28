// Stand-in for the Unity scene: the objects that the game's scene holds, and the frame step.
using System;
using UnityEngine;

namespace Host
{
    public static class Scene
    {
        public const float FrameTime = 1 / 30f;
        public static GameObject Canvas { get; private set; }

        /// <summary>
        /// Points PlayerPrefs at dataDir and the game's servers at a stand-in on 127.0.0.1, builds the
        /// Canvas with its four layers and the Main object (whose Awake starts the game).
        /// </summary>
        public static StandInServer Boot(string dataDir)
        {
            Environment.SetEnvironmentVariable("GAME_DATA", System.IO.Path.GetFullPath(dataDir));
            var server = new StandInServer();
            Environment.SetEnvironmentVariable("ANALYTICS_URL", server.AnalyticsUrl);
            Environment.SetEnvironmentVariable("GAME_API_URL", server.ApiUrl);
            Engine.Install();
            Canvas = new GameObject("Canvas");
            Canvas.AddComponent<Canvas>();
            var rect = (RectTransform)Canvas.transform;
            rect.sizeDelta = new Vector2(1080, 1920);
            rect.position = new Vector3(540, 960, 0);
            foreach (var layer in new[] { "WINDOW", "FIXED", "POPUP_1", "POPUP_2" })
            {
                var go = new GameObject(layer);
                go.transform.SetParent(Canvas.transform, false);
                ((RectTransform)go.transform).sizeDelta = rect.sizeDelta;
            }
            new GameObject("Main").AddComponent<global::Main>();
            return server;
        }

        public static void Frame() => Engine.Step(FrameTime);
    }
}
