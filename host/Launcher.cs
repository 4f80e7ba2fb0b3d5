// The Unity player's part: registers the scene builders and loads the first scene.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Launcher
    {
        public const string FirstScene = "TitleScreen";

        /// <summary>A fresh engine with the scene builders registered, the first scene loaded and standing.</summary>
        public static void Start()
        {
            PlayerLoop.Reset();
            SceneManager.RegisterBuilder("TitleScreen", TitleScreen.Build);
            SceneManager.RegisterBuilder(BattleScene.Name, BattleScene.Build);
            SceneManager.RegisterBuilder(ThankYouScene.Name, ThankYouScene.Build);
            SceneManager.LoadScene(FirstScene);
            PlayerLoop.RunFrame();
        }
    }
}
