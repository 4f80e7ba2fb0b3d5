// gameLevels[4], the first ground level: GroundLevel1Manager with its background of clouds and large shapes
// (LargeLevelParallaxHolder) and its boss RotatingBoss (two stage-one turrets, cannons that come out between its
// spins, more of them the more it is hurt). The hunters, the stopping fighters and the rotating turret that
// MasterLevelManager shares are set here when still unset.
using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class BattleScene
    {
        static partial void GroundLevel1(Level level)
        {
            SkyLevel1Enemies();
            if (manager.stoppingShootingFighter == null) manager.stoppingShootingFighter = manager.shootingFighterPrefab;
            if (manager.hunterEnemyPrefab == null)
            {
                manager.hunterEnemyPrefab = Straight(Enemy("Hunter", 48f, 32f, 8f, 60));
                manager.hunterEnemyPrefab.GetComponent<Damageable>().bigUnit = true;
                var h = manager.hunterEnemyPrefab.AddComponent<HunterEnemy>();
                (h.aimingRay, h.firingRay) = (GroundLevel1Ray("AimingRay", h.transform, 0f), GroundLevel1Ray("FiringRay", h.transform, 1f));
            }
            if (manager.rotatingTurretPrefab == null)
            {
                var turret = Enemy("RotatingTurret", 48f, 48f, 8f, 60).AddComponent<RotatingTurret>();
                turret.platformHandler = turret.GetComponent<Damageable>();
                turret.children = new[] { (40f, 0f), (-40f, 0f), (0f, 40f), (0f, -40f) }
                    .Select(p => SkyLevel1Piece("Turret", turret.transform, p.Item1, p.Item2, 16f, 16f, 2f)).ToArray();
                foreach (Damageable child in turret.children) EnemyGun(child.transform, Pattern.Line, 1, 0f, 2.5f);
                manager.rotatingTurretPrefab = turret.gameObject;
            }
            var l = level.root.AddComponent<GroundLevel1Manager>();
            (l.levelWaveAmount, l.minorSpawnDelay, l.majorSpawnDelay, l.normalModeSlowdown) = (5, 3f, 6f, 2f);   // the owl's transport (wave 3) apart from the middle (wave 2)
            (l.bgColor, l.parallaxHolder) = (new Color(0.6f, 0.5f, 0.35f), level.clouds);
            SkyLevel1Far(level, "Mesa", 200f, 120f);
            l.bossPrefab = GroundLevel1Boss();
        }

        /// <summary>A ray along a ship's forward side that hurts the player's ships it reaches; off until fired.</summary>
        static LaserRay GroundLevel1Ray(string name, Transform ship, float damage)
        {
            var ray = New(name, ship).AddComponent<LaserRay>();
            ray.transform.rotation = Quaternion.Euler(0f, 0f, 90f);   // the ship unturned: its right is the ship's up
            ray.laserStart = Part("Start", ray.transform, 8f, 8f);
            ray.laserMiddle = Part("Middle", ray.transform, 1f, 4f);
            ray.laserEnd = Part("End", ray.transform, 8f, 8f);
            (ray.laserDamage, ray.targetableLayers) = (damage, new[] { "Player" });
            return ray;
        }

        static GameObject GroundLevel1Boss()
        {
            var boss = Enemy("RotatingBoss", 96f, 96f, 30f, 1000, ShipsEnemy, 0f);
            boss.GetComponent<Damageable>().countsAsUnit = false;
            var r = boss.AddComponent<RotatingBoss>();
            r.stage1turrets = new[] { 40f, -40f }.Select(y => SkyLevel1Piece("StageOneTurret", boss.transform, 30f, y, 20f, 20f, 4f)).ToArray();
            foreach (Damageable t in r.stage1turrets) EnemyGun(t.transform, Pattern.Spread, 3, 15f, 2.5f);
            r.cannons = Enumerable.Range(0, 4).Select(i =>
            {
                float a = i * Mathf.PI / 2f;
                GameObject cannon = Part("Cannon", boss.transform, 12f, 12f, 50f * Mathf.Cos(a), 50f * Mathf.Sin(a));
                EnemyGun(cannon.transform, Pattern.Line, 2, 0f, 1.5f);
                cannon.SetActive(false);
                return cannon;
            }).ToArray();
            return boss;
        }
    }
}
