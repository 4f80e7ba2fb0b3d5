// gameLevels[7], the last level: BaseLevel2Manager with its shooting barricades, mine fields and missiles, FinalBoss
// with its guardships and lasers, and the GameCompleteMenu the endings show. The endings' orbs are BonusHandler's
// levelAwardPrefab.
using System;
using System.Linq;
using UnityEngine;
using static Host.Parts;

namespace Host
{
    public static partial class BattleScene
    {
        static partial void BaseLevel2(Level level)
        {
            GroundLevel2SharedEnemies();
            if (manager.shootingBarricadePrefab == null) manager.shootingBarricadePrefab = BaseLevel2Barricade();
            var l = level.root.AddComponent<BaseLevel2Manager>();
            (l.levelWaveAmount, l.minorSpawnDelay, l.majorSpawnDelay, l.normalModeSlowdown) = (5, 3f, 4f, 2f);   // the owl's transport (wave 3) apart from the middle (wave 2)
            l.bgColor = new Color(0.2f, 0.1f, 0.1f);
            level.clouds.largePrefabs = Array.Empty<GameObject>();
            (l.rocketsInbound, l.badEndingTune, l.rammingCharge) = (Clip("rocketsInbound"), Clip("badEndingTune"), Clip("rammingCharge"));
            l.bossPrefab = BaseLevel2King(manager.targetingEnemyPrefab);

            var complete = Ui<GameCompleteMenu>("GameComplete", hud);
            complete.completeText = Label("Text", complete.transform);
            complete.scoreText = Label("Score", complete.transform);
            Menu(New("GameCompleteButtons", complete.transform), ("Back to title", complete.BackToTitle));
            complete.gameObject.SetActive(false);
            l.gameCompleteMenu = complete;
        }

        /// <summary>A barricade crawling in with two towers that turn to the fleet and fire.</summary>
        static GameObject BaseLevel2Barricade()
        {
            var barricade = GroundLevel2StrongShip("ShootingBarricade", 128f, 32f, 16f, 30);
            foreach (float x in new[] { 40f, -40f })
            {
                var tower = New("Tower", barricade.transform);
                tower.transform.localPosition = new Vector3(x, 0f);
                tower.AddComponent<LinearTower>();
                EnemyGun(tower.transform, Pattern.Line, 2, 0f, 2f);
            }
            return barricade;
        }

        /// <summary>The king: guardships above and below, fighters, and a laser on each side of its eye.</summary>
        static GameObject BaseLevel2King(GameObject fighter)
        {
            var boss = Enemy("FinalBoss", 140f, 140f, 40f, 2000, ShipsEnemy, 0f);
            boss.GetComponent<Damageable>().countsAsUnit = false;
            var k = boss.AddComponent<FinalBoss>();
            Transform t = boss.transform;
            k.exhausts = new[] { Part("Exhaust1", t, 20f, 20f, 75f, 40f), Part("Exhaust2", t, 20f, 20f, 75f, -40f) };
            var guard = Enemy("RoyalGuardship", 64f, 40f, 6f, 100);
            guard.AddComponent<BossGuardship>();
            EnemyGun(guard.transform, Pattern.Spread, 3, 15f, 2f);
            k.guardshipPrefabs = new[] { guard };
            k.fighterPrefab = fighter;
            k.eyeAnimation = Part("EyeGlow", t, 24f, 24f, -50f, 0f);
            k.eyeAnimation.SetActive(false);
            k.laserWarn = Clip("laserWarn");
            // each laser runs along its right, towards the fleet
            (k.leftLaserParts, k.leftLaser) = BaseLevel2Laser("Left", t, 30f);
            (k.rightLaserParts, k.rightLaser) = BaseLevel2Laser("Right", t, -30f);
            return boss;
        }

        static (GameObject[], LaserRay) BaseLevel2Laser(string side, Transform boss, float y)
        {
            GameObject[] parts = Enumerable.Range(0, 3).Select(i => Part(side + "LaserPart", boss, 12f, 12f, -60f - 14f * i, y)).ToArray();
            LaserRay ray = GroundLevel2Ray(side + "Laser", boss, 3f, 180f);
            ray.transform.localPosition = new Vector3(-70f, y);
            return (parts, ray);
        }
    }
}
