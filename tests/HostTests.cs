/*
 * Checks the text command host against a live loop: wait advances frames and keeps the host
 * running, quit stops it, screen names the scene, and an unknown command is refused by name.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class HostTests
    {
        [Fact]
        public void WaitRunsFramesAndQuitEndsTheRun()
        {
            SceneManager.RegisterBuilder("Spin", () => new GameObject("Blade").AddComponent<RotatingProjectile>().turnSpeed = 90f);
            PlayerLoop.Reset();
            SceneManager.LoadScene("Spin");
            PlayerLoop.RunFrame();
            var blade = GameObject.Find("Blade").transform;
            float before = blade.eulerAngles.z;

            // The blade turns 90 degrees per second, so wait 0.5 must add 45 degrees. Run returns
            // true to carry on and false after quit.
            Assert.True(Host.Commands.Run("wait 0.5", TextWriter.Null));
            Assert.Equal(before + 45f, blade.eulerAngles.z, 1);
            Assert.False(Host.Commands.Run("quit", TextWriter.Null));
        }

        [Fact]
        public void ScreenNamesTheSceneAndAnUnknownCommandIsRefused()
        {
            PlayerLoop.Reset();
            var output = new StringWriter();

            Host.Commands.Run("screen", output);
            Host.Commands.Run("jump", output);

            Assert.Contains("scene:", output.ToString());
            Assert.Contains("Unknown command 'jump'", output.ToString());
        }
    }
}
