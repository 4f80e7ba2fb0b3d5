using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BackgroundTests
    {
        Camera camera;
        ParallaxBackground background;
        LargeLevelParallaxHolder holder;
        Transform first;

        int Clouds() => holder.GetComponentsInChildren<SpriteRenderer>().Length;

        // A level's background as the scene holds it: off until the level turns it on, a cloud layer under it.
        void StartLevel()
        {
            SceneManager.RegisterBuilder("Level", () =>
            {
                camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                camera.orthographicSize = 50f;
                var cloud = PlayerLoop.Prefab(new GameObject("Cloud"));
                cloud.AddComponent<SpriteRenderer>().sprite = new Sprite("cloud", 20f, 10f);
                background = new GameObject("Background").AddComponent<ParallaxBackground>();
                background.gameObject.SetActive(false);
                holder = new GameObject("Clouds").AddComponent<LargeLevelParallaxHolder>();
                holder.transform.SetParent(background.transform);
                holder.cloudPrefabs = new[] { cloud };
            });
            PlayerLoop.Reset();
            SceneManager.LoadScene("Level");
            PlayerLoop.RunFrame();
            // what a ground level's manager does in Awake and GenericLevelManager in Start
            first = holder.SpawnCloud(true).transform;
            first.position = Vector3.zero;
            background.gameObject.SetActive(true);
        }

        [Fact]
        public void LevelBackgroundMovesItsCloudsFrameByFrameAndBringsNewOnesInFromTheRight()
        {
            StartLevel();

            PlayerLoop.RunFrame();
            Assert.Equal(holder.cloudSpeed / 60f, first.position.x, 3);
            PlayerLoop.RunFrame();
            Assert.Equal(2 * holder.cloudSpeed / 60f, first.position.x, 3);

            for (int i = 0; i < 600 && first != null; i++) PlayerLoop.RunFrame();
            Assert.True(first == null); // drifted out of view on the left and removed
            for (int i = 0; i < 600 && Clouds() == 0; i++) PlayerLoop.RunFrame();
            Assert.True(holder.GetComponentInChildren<SpriteRenderer>().transform.position.x > camera.OrthographicBounds(5).max.x);
        }

        [Fact]
        public void CloudsTurnedOffDriftOutOfViewAndNoNewOnesCome()
        {
            StartLevel();
            holder.cloudsEnabled = false;

            for (int i = 0; i < 3 * holder.cloudInterval * 60; i++) PlayerLoop.RunFrame();

            Assert.Equal(0, Clouds());
        }
    }
}
