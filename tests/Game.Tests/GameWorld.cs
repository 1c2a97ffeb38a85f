using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game through the player's own scenes in a fresh data folder, and reads its state.</summary>
    public static class GameWorld
    {
        public static string DataFolder { get; private set; }

        /// <summary>A new game; unless pFirstOpen, saved data says the map's first-game tutorial was seen.</summary>
        public static void Start(GameSceneId pFirstScene = GameSceneId.Map, bool pFirstOpen = false)
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Restart(pFirstScene, pFirstOpen);
        }

        /// <summary>The game started again on the same saved data.</summary>
        public static void Restart(GameSceneId pFirstScene = GameSceneId.Map, bool pFirstOpen = false)
        {
            Engine.Output = null;
            World.Start(DataFolder, pFirstScene);
            if (!pFirstOpen) PlayerPrefs.SetInt("isFristOpenGame", 0);
            WaitUntil(() => GameMainController.SharedController != null, 1f);
        }

        /// <summary>Runs until the scene of manager T plays and takes input.</summary>
        public static T WaitForScene<T>() where T : UnityEngine.Object
        {
            WaitUntil(() => Single<T>() != null && GameMainController.SharedController.SceneSwitchTransitionFinished);
            World.Wait(1f);
            return Single<T>();
        }

        public static GameObject Find(string pName) => World.Find(pName);

        public static T Component<T>(string pName) where T : Component => World.Find(pName)?.GetComponent<T>();

        public static T Single<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        public static bool Logged(string pText) => Engine.LogLines.Any(l => l.Contains(pText));

        /// <summary>Runs frames until the condition holds, failing after pSeconds.</summary>
        public static void WaitUntil(Func<bool> pCondition, float pSeconds = 30f)
        {
            for (float t = 0; t < pSeconds; t += Engine.FrameStep)
            {
                if (pCondition()) return;
                Engine.Step();
            }
            Assert.True(pCondition(), "timed out: " + string.Join("\n", Engine.LogLines.Where(l => !l.Contains("sessionStart") && !l.Contains("ACV")).TakeLast(15)));
        }

        public static void NoExceptions() => Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
    }
}
