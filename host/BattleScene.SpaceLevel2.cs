// gameLevels[1], the second space level: SpaceLevel2Manager with its background, the laser rays that
// first aim and then fire across the view, the cover boxes that rise when the boss comes, and HunterBoss with its
// exhausts, its laser rays and its three weapons. The enemies it asks MasterLevelManager for (explosive ships, rhinos
// halting to fire or following a path, the paths of the top and bottom rows) are set there when still unset.
using System.Linq;
using UnityEngine;
using static Host.Parts;

namespace Host
{
    public static partial class BattleScene
    {
        static partial void SpaceLevel2(Level level)
        {
            SpaceLevel2Shared();
            var l = level.root.AddComponent<SpaceLevel2Manager>();
            (l.levelWaveAmount, l.minorSpawnDelay, l.majorSpawnDelay, l.normalModeSlowdown) = (4, 3f, 6f, 2f);
            l.bgColor = new Color(0.1f, 0.02f, 0.12f);
            var wreck = Template("Wreck");
            Look(wreck, 100f, 60f);
            level.clouds.largePrefabs = new[] { wreck };
            Transform root = level.root.transform;
            l.bg = Part("Nebula", root, 1400f, 400f, -340f);
            // the rays run leftwards from the right edge, one pair that aims and one that fires where the aim ended
            l.aimingLaserRays = new[] { 1, 2 }.Select(i => SpaceLevel2Ray("AimingRay" + i, root, 350f, 0f, 180f, 0f)).ToArray();
            l.possibleLaserRays = new[] { 1, 2 }.Select(i => SpaceLevel2Ray("LaserRay" + i, root, 350f, 0f, 180f, 1f)).ToArray();
            l.coverBoxes = new[] { 110f, 0f, -110f }.Select(y =>
            {
                GameObject box = Part("CoverBox", root, 30f, 50f, -100f, y, NeutralObstacles);
                Box(box, 30f, 50f);
                box.SetActive(false);
                return box;
            }).ToArray();
            l.bossPrefab = SpaceLevel2Hunter();
        }

        /// <summary>A laser ray along its right: one that only shows the aim, or one that hurts the ships it meets
        /// and stops at cover.</summary>
        static LaserRay SpaceLevel2Ray(string name, Transform parent, float x, float y, float angle, float damage)
        {
            var ray = New(name, parent).AddComponent<LaserRay>();
            ray.transform.localPosition = new Vector3(x, y);
            ray.transform.rotation = Quaternion.Euler(0f, 0f, angle);
            ray.laserStart = Part("Start", ray.transform, 8f, 8f);
            ray.laserMiddle = Part("Middle", ray.transform, 1f, damage > 0f ? 8f : 2f);
            ray.laserEnd = Part("End", ray.transform, 8f, 8f);
            ray.laserWhite = new[] { ray.laserMiddle.GetComponent<SpriteRenderer>() };
            (ray.laserDamage, ray.nonColliding, ray.targetableLayers) = (damage, damage <= 0f, new[] { "Player", "NeutralObstacles" });
            ray.turnonSound = damage > 0f ? Clip("laser") : null;
            return ray;
        }

        /// <summary>The hunter: it comes in from below, fires its nose ray once, then keeps choosing between a
        /// sweep with its two side rays, circling the middle with rings and aimed shots, and missiles from the middle.</summary>
        static GameObject SpaceLevel2Hunter()
        {
            var boss = Enemy("Hunter", 80f, 100f, 40f, 500, ShipsEnemy, 0f);
            boss.GetComponent<Damageable>().countsAsUnit = false;
            var h = boss.AddComponent<HunterBoss>();
            Transform t = boss.transform;
            h.exhausts = new[] { Part("Exhaust1", t, 16f, 16f, -20f, -56f), Part("Exhaust2", t, 16f, 16f, 20f, -56f) };
            // the rays run along the boss's up, its nose: one in the middle, two at its sides
            float[] rays = { 0f, -40f, 40f };
            h.possibleLaserRays = rays.Select((x, i) => SpaceLevel2Ray("HunterRay" + i, t, x, 50f, 90f, 1f)).ToArray();
            h.aimingLaserRays = rays.Select((x, i) => SpaceLevel2Ray("HunterAim" + i, t, x, 50f, 90f, 0f)).ToArray();
            h.circlingWeapon = SpaceLevel2Weapon("Rings", t, Pattern.Circle, 12, 90f, 2f);
            h.straightForwardWeapon = SpaceLevel2Weapon("Cannon", t, Pattern.Line, 2, 0f, 1.5f);
            h.missileWeapon = SpaceLevel2Weapon("Missiles", t, Pattern.Spread, 3, 20f, 2f);
            return boss;
        }

        /// <summary>A boss weapon: off until the boss turns it on, then firing at the player by itself.</summary>
        static GameObject SpaceLevel2Weapon(string name, Transform boss, Pattern pattern, int count, float spread, float every)
        {
            var go = New(name, boss);
            Firing(go, Shot(go.transform, enemyBullet, pattern, count, spread, 150f, 90f, true), true, every);
            go.SetActive(false);
            return go;
        }

        /// <summary>What the level asks MasterLevelManager for, set when no other level set it before.</summary>
        static void SpaceLevel2Shared()
        {
            if (manager.explosiveShipPrefab == null)
            {
                // a ship that, shot down in view, leaves a ring of bullets with a gap towards the player
                GameObject ship = Straight(Enemy("ExplosiveShip", 28f, 20f, 2f, 15));
                GameObject blast = Burst("ExplosiveShipBlast");
                blast.AddComponent<ShotDispenser>();
                Firing(blast, Shot(blast.transform, enemyBullet, Pattern.Circle, 12, 60f, 120f, 90f, true), true, 1f);
                ship.AddComponent<ExplosiveEnemy>().bulletDispenserPrefab = blast;
                manager.explosiveShipPrefab = ship;
            }
            if (manager.rhinoPrefab == null)
            {
                // a heavy ship that halts on the right and fires until it is shot down
                GameObject rhino = Enemy("Rhino", 40f, 40f, 8f, 60, ShipsEnemy, 0.6f);
                rhino.AddComponent<SinEnemyMovement>();
                UbhShotCtrl gun = Firing(rhino, Shot(rhino.transform, enemyBullet, Pattern.Spread, 3, 20f, 150f, 90f, true), false, 1.5f);
                gun.m_loop = true;
                manager.rhinoPrefab = rhino;
            }
            if (manager.waypointFollowerRhino == null)
            {
                GameObject rhino = Enemy("PathRhino", 40f, 40f, 6f, 40, ShipsEnemy, 0.6f);
                rhino.AddComponent<WaypointFollower>();
                EnemyGun(rhino.transform, Pattern.Spread, 3, 20f, 2f);
                manager.waypointFollowerRhino = rhino;
            }
        }
    }
}
