/*
 * Builds a small turret scene by hand and runs the engine loop frame by frame to check the bullet
 * library's spread shot and its bullet pool. Each test registers the builder under a name, resets
 * the loop and loads the scene. Run then advances whole frames at 60 per second, and
 * BulletsInFlight gathers the active bullets from every object.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BulletHellTests
    {
        /// <summary>A tower in the middle of the view, a ship to its right, a 3-way spread shot 20 degrees apart.</summary>
        static void BuildTurretScene()
        {
            // The camera sits at z = -10 with a half height of 180. The ship tagged Player at
            // (200, 0) is the target the lock-on shot is expected to aim at.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>().orthographicSize = 180f;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            new GameObject("Ship") { tag = "Player" }.transform.position = new Vector3(200f, 0f, 0f);

            var bullet = new GameObject("EnemyBullet", typeof(UbhBullet));
            bullet.AddComponent<SpriteRenderer>().sprite = new Sprite("bullet", 8f, 8f);
            PlayerLoop.Prefab(bullet);

            var tower = new GameObject("Tower", typeof(TrippleShootingTurret));
            var gun = new GameObject("Gun");
            gun.transform.SetParent(tower.transform, false);
            var shot = gun.AddComponent<UbhSpreadNwayLockOnShot>();
            shot.m_bulletPrefab = bullet;
            shot.m_bulletNum = 3;
            shot.m_wayNum = 3;
            shot.m_betweenAngle = 20f;
            shot.m_bulletSpeed = 500f;
            var control = gun.AddComponent<UbhShotCtrl>();
            // Shooting starts 0.1 s after awake, and each volley is followed by a 1 s wait.
            control.m_startOnAwakeDelay = 0.1f;
            control.m_shotList.Add(new UbhShotCtrl.ShotInfo { m_shotObj = shot, m_afterDelay = 1f });
        }

        static UbhBullet[] BulletsInFlight() =>
            PlayerLoop.Objects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<UbhBullet>())
                .Where(b => b != null && b.isActive).ToArray();

        static void Run(float seconds)
        {
            // Seconds become a rounded frame count: 0.3 s is 18 frames and 0.9 s is 54.
            for (int i = 0; i < Mathf.Round(seconds * 60f); i++) PlayerLoop.RunFrame();
        }

        [Fact]
        public void SpreadShotPutsItsWaysInFlightAroundTheTarget()
        {
            SceneManager.RegisterBuilder("Turret", BuildTurretScene);
            PlayerLoop.Reset();
            SceneManager.LoadScene("Turret");
            // By 0.3 s the volley fired at 0.1 s is in flight. Its three bullets leave the tower
            // at the origin at -20, 0 and 20 degrees, centred on the ship straight to the right.
            Run(0.3f);

            UbhBullet[] bullets = BulletsInFlight();
            Assert.Equal(3, bullets.Length);
            float[] angles = bullets.Select(b => Mathf.Atan2(b.transform.position.y, b.transform.position.x) * Mathf.Rad2Deg)
                .OrderBy(a => a).ToArray();
            Assert.Equal(-20f, angles[0], 1);
            Assert.Equal(0f, angles[1], 1);
            Assert.Equal(20f, angles[2], 1);
            Assert.All(bullets, b => Assert.Equal(-1, b.p_playerNum));
        }

        [Fact]
        public void BulletsLeavingTheViewGoBackToThePoolForTheNextVolley()
        {
            SceneManager.RegisterBuilder("Turret", BuildTurretScene);
            PlayerLoop.Reset();
            SceneManager.LoadScene("Turret");
            // By 0.9 s the first volley has flown about 0.8 s at 500 units per second, some 400
            // units, which is past the view. The next volley, due near 1.1 s, is out by 1.2 s, and
            // the pool still holds only three bullets, so the same ones were reused.
            Run(0.9f);

            Assert.Empty(BulletsInFlight());
            Run(0.3f);
            Assert.Equal(3, BulletsInFlight().Length);
            Assert.Equal(3, UbhObjectPool.instance.GetComponentsInChildren<UbhBullet>(true).Length);
        }
    }
}
