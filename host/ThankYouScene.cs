// The ThankYouForPlayingDemoScene as it stood in the editor: ThanksForPlayingScreen with its three buttons on a
// gamepad menu (back to the title, the store page, quit).
using UnityEngine;
using static Host.Parts;

namespace Host
{
    public static class ThankYouScene
    {
        public const string Name = "ThankYouForPlayingDemoScene";

        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Music();

            var screen = Ui<ThanksForPlayingScreen>("Canvas", null);
            Label("Thanks", screen.transform, "Thank you for playing the demo of Rebel Story!");
            Menu("Buttons", screen.transform, null,
                Button("BackToTitle", screen.GoBackToMain), Button("StorePage", screen.VisitRebelStoryPage), Button("Quit", screen.QuitGame));
        }
    }
}
