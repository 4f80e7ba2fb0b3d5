// gameLevels[2], the first sky level: SkyLevel1Manager and its boss WeaponPlatformBoss (a main tower, two platforms
// with their towers, two bridges that fall with their platforms, turret rows that rise as the fight goes on). Here too
// the enemies MasterLevelManager shares that the sky and ground levels spawn (gun platforms, guardships, tortoises,
// targeting fighters, rhinos) and the paths their waypoint followers fly; each is set once, when still unset.
using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class BattleScene
    {
        static partial void SkyLevel1(Level level)
        {
            SkyLevel1Enemies();
            var l = level.root.AddComponent<SkyLevel1Manager>();
            (l.levelWaveAmount, l.minorSpawnDelay, l.majorSpawnDelay, l.normalModeSlowdown) = (5, 3f, 6f, 2f);   // the owl's transport (wave 3) apart from the middle (wave 2)
            l.bgColor = new Color(0.45f, 0.65f, 0.9f);
            SkyLevel1Far(level, "SkyIsland", 160f, 80f);
            l.bossPrefab = SkyLevel1Boss();
        }

        /// <summary>The far layer of the level's background: a large shape drifting behind its clouds.</summary>
        static void SkyLevel1Far(Level level, string name, float w, float h)
        {
            var far = Template(name);
            Look(far, w, h);
            level.clouds.largePrefabs = new[] { far };
        }

        // ---------- the shared enemies of levels three to five ----------

        static void SkyLevel1Enemies()
        {
            if (manager.gunPlatformPrefab == null)
            {
                // placed by InitPlatform(from, to): the waypoint follower the moving kind flies with stays off
                manager.gunPlatformPrefab = GunPlatform();
                manager.gunPlatformPrefab.GetComponent<WaypointFollower>().enabled = false;
            }
            if (manager.guardShipPrefab == null) manager.guardShipPrefab = Guardship();
            if (manager.tortoiseEnemyPrefab == null)
            {
                manager.tortoiseEnemyPrefab = Straight(Enemy("TortoiseShip", 64f, 48f, 10f, 60));
                manager.tortoiseEnemyPrefab.GetComponent<Damageable>().bigUnit = true;
                EnemyGun(manager.tortoiseEnemyPrefab.transform, Pattern.Spread, 3, 15f, 2.5f);
            }
            if (manager.targetingEnemyPrefab == null)
            {
                manager.targetingEnemyPrefab = Enemy("Targeter", 24f, 16f, 2f, 10);
                var t = manager.targetingEnemyPrefab.AddComponent<TargetingEnemy>();
                (t.turnPerSecond, t.exhaust) = (180f, Part("Exhaust", t.transform, 8f, 8f, 0f, -10f));
            }
        }

        // ---------- the weapon platform ----------

        /// <summary>A part of a boss that bullets hit: it counts as no unit of the waves.</summary>
        static Damageable SkyLevel1Piece(string name, Transform boss, float x, float y, float w, float h, float hp)
        {
            var go = New(name, boss, ShipsEnemy);
            go.transform.localPosition = new Vector3(x, y);
            Damageable d = Body(go, w, h, hp);
            (d.countsAsUnit, d.scoreValue) = (false, 50);
            return d;
        }

        /// <summary>A tower of that kind on a part, turning its gun's pattern at the player.</summary>
        static GameObject SkyLevel1Tower<T>(Transform on, Pattern pattern, int count, float spread, float every) where T : Component
        {
            GameObject tower = Part(typeof(T).Name, on, 16f, 16f);
            tower.AddComponent<T>();
            EnemyGun(tower.transform, pattern, count, spread, every);
            return tower;
        }

        static GameObject SkyLevel1Boss()
        {
            var boss = Template("WeaponPlatform", ShipsEnemy);
            Look(boss, 160f, 240f);
            // the boss's gauge: a point for each platform and bridge, and one more; bullets pass through it
            var gauge = boss.AddComponent<Damageable>();
            (gauge.countsAsUnit, gauge.damagedMaterial) = (false, flash);
            Box(boss, 160f, 240f).enabled = false;
            var w = boss.AddComponent<WeaponPlatformBoss>();
            Transform root = boss.transform;
            w.mainTower = SkyLevel1Piece("MainTower", root, 0f, 0f, 48f, 48f, 20f);
            w.platforms = new[] { 90f, -90f }.Select(y => SkyLevel1Piece("Platform", root, 40f, y, 64f, 40f, 8f)).ToArray();
            w.bridges = new[] { 45f, -45f }.Select(y => SkyLevel1Piece("Bridge", root, 20f, y, 16f, 40f, 4f)).ToArray();
            w.dependencies = w.bridges.Zip(w.platforms, (b, p) => new WeaponPlatformBoss.DependencyStruct { dependant = b, dependsOn = p }).ToArray();
            SkyLevel1Tower<TrippleShootingTurret>(w.mainTower.transform, Pattern.Spread, 3, 15f, 2.5f);
            foreach (Damageable p in w.platforms) SkyLevel1Tower<LinearTower>(p.transform, Pattern.Line, 2, 0f, 3f);
            w.row2Turrets = w.platforms.Select(p => SkyLevel1Tower<SinWayTower>(p.transform, Pattern.Wave, 2, 20f, 3f)).ToArray();
            w.row3Turrets = new[] { SkyLevel1Tower<HoleCircleTower>(w.mainTower.transform, Pattern.Circle, 12, 60f, 4f) };
            return boss;
        }
    }
}
