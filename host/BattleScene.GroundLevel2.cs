// gameLevels[5], the second ground level: GroundLevel2Manager with its flying crates and rotating turrets, and
// ShieldedBoss. Also the enemies the later levels name that MasterLevelManager does not hold yet (stopping and
// targeting fighters, tortoise, hunter and carrier ships, the base's mines and missiles, the paths past the first
// two): each shared field is set here only while no other level has set it.
using System;
using System.Linq;
using UnityEngine;
using static Host.Parts;

namespace Host
{
    public static partial class BattleScene
    {
        static partial void GroundLevel2(Level level)
        {
            GroundLevel2SharedEnemies();
            if (manager.rotatingTurretPrefab == null) manager.rotatingTurretPrefab = GroundLevel2RotatingTurret();
            var l = level.root.AddComponent<GroundLevel2Manager>();
            (l.levelWaveAmount, l.minorSpawnDelay, l.majorSpawnDelay, l.normalModeSlowdown) = (3, 3f, 4f, 2f);
            (l.bgColor, l.parallaxHolder) = (new Color(0.3f, 0.25f, 0.15f), level.clouds);
            level.clouds.largePrefabs = Array.Empty<GameObject>();
            l.boxPrefab = GroundLevel2Crate();
            l.bossPrefab = GroundLevel2Boss(l.boxPrefab);
        }

        /// <summary>A crate on engines: it drifts away from the engines still burning, and falls apart with the last.</summary>
        static GameObject GroundLevel2Crate()
        {
            var crate = Template("Crate", NeutralObstacles);
            Look(crate, 40f, 40f);
            Box(crate, 32f, 32f);
            var c = crate.AddComponent<FlyingCrate>();
            Damageable Engine(string name, float x, float y)
            {
                var engine = New(name, crate.transform, ShipsEnemy);
                engine.transform.localPosition = new Vector3(x, y);
                Damageable d = Body(engine, 12f, 12f, 2f);
                (d.countsAsUnit, d.scoreValue) = (false, 10);
                return d;
            }
            (c.rightEngine, c.topEngine, c.bottomEngine) = (Engine("RightEngine", 24f, 0f), Engine("TopEngine", 0f, 24f), Engine("BottomEngine", 0f, -24f));
            return crate;
        }

        /// <summary>A platform drifting in, turning, with three turrets around it.</summary>
        static GameObject GroundLevel2RotatingTurret()
        {
            var platform = Enemy("RotatingTurret", 48f, 48f, 10f, 60);
            var r = platform.AddComponent<RotatingTurret>();
            r.platformHandler = platform.GetComponent<Damageable>();
            r.children = new[] { 0f, 120f, 240f }.Select(a =>
            {
                var turret = New("Turret", platform.transform, ShipsEnemy);
                turret.transform.localPosition = Quaternion.Euler(0f, 0f, a) * new Vector3(0f, 34f);
                Damageable d = Body(turret, 16f, 16f, 3f);
                (d.countsAsUnit, d.scoreValue) = (false, 20);
                EnemyGun(turret.transform, Pattern.Line, 1, 0f, 2.5f);
                return d;
            }).ToArray();
            return platform;
        }

        /// <summary>The boss turns to face the fleet: its up is the fleet's way, its right the screen's up. A shield
        /// stands before its middle, fed by tractor beams, until a bash ends with the boss under four fifths of its hp.</summary>
        static GameObject GroundLevel2Boss(GameObject crate)
        {
            var boss = Enemy("ShieldedBoss", 120f, 120f, 60f, 600, ShipsEnemy, 0f);
            boss.GetComponent<Damageable>().countsAsUnit = false;
            var b = boss.AddComponent<ShieldedBoss>();
            Transform t = boss.transform;
            b.exhausts = new[] { Part("Exhaust1", t, 20f, 20f, -40f, -66f), Part("Exhaust2", t, 20f, 20f, 40f, -66f) };
            b.shield = Part("Shield", t, 60f, 24f, 0f, 90f, NeutralObstacles);
            Box(b.shield, 60f, 24f);
            var points = New("TractorPoints", t);
            foreach (var (x, y) in new[] { (50f, 30f), (50f, -30f), (-50f, 30f), (-50f, -30f) })
                New("Point", points.transform).transform.localPosition = new Vector3(x, y);
            var link = Template("TractorLink").AddComponent<FollowingParticle>();
            Look(link.gameObject, 6f, 6f);
            (link.speed, link.stopDistanceTreshold) = (200f, 8f);
            ParticleAttractorSpawner ShieldPart(string name, float x)
            {
                var part = New(name, b.shield.transform).AddComponent<ParticleAttractorSpawner>();
                part.transform.localPosition = new Vector3(x, 0f);
                (part.particlePrefab, part.spawnInterval) = (link, 0.5f);
                return part;
            }
            (b.leftShieldPart, b.rightShieldPart) = (ShieldPart("LeftShieldPart", -30f), ShieldPart("RightShieldPart", 30f));
            b.stage2weapons = New("Stage2Weapons", t);
            EnemyGun(b.stage2weapons.transform, Pattern.Spread, 5, 12f, 1.5f);
            b.stage2weapons.SetActive(false);
            b.cratePrefab = crate;
            (b.shieldChargeClip, b.shieldShot) = (Clip("shieldCharge"), Clip("shieldShot"));
            return boss;
        }

        // ---------- the enemies the later levels share ----------

        /// <summary>An enemy that counts as a big unit: the level waits for it before its next strong wave.</summary>
        static GameObject GroundLevel2StrongShip(string name, float w, float h, float hp, ulong score)
        {
            var ship = Straight(Enemy(name, w, h, hp, score));
            ship.GetComponent<Damageable>().bigUnit = true;
            return ship;
        }

        /// <summary>An enemy's laser along its right, aimed at the fleet.</summary>
        static LaserRay GroundLevel2Ray(string name, Transform parent, float damage, float angle)
        {
            var ray = New(name, parent).AddComponent<LaserRay>();
            ray.transform.rotation = Quaternion.Euler(0f, 0f, angle);   // the template stands unturned
            ray.laserStart = Part("Start", ray.transform, 8f, 8f);
            ray.laserMiddle = Part("Middle", ray.transform, 1f, 6f);
            ray.laserEnd = Part("End", ray.transform, 8f, 8f);
            ray.laserWhite = new[] { ray.laserMiddle.GetComponent<SpriteRenderer>() };
            (ray.laserDamage, ray.targetableLayers) = (damage, new[] { "Player" });
            return ray;
        }

        static void GroundLevel2SharedEnemies()
        {
            if (manager.stoppingShootingFighter == null)
            {
                manager.stoppingShootingFighter = Straight(Enemy("StoppingFighter", 24f, 16f, 2f, 10));
                EnemyGun(manager.stoppingShootingFighter.transform, Pattern.Line, 1, 0f, 2f);
            }
            if (manager.targetingEnemyPrefab == null)
            {
                var fighter = Enemy("TargetingFighter", 24f, 16f, 1f, 10);
                var te = fighter.AddComponent<TargetingEnemy>();
                (te.turnPerSecond, te.exhaust) = (180f, Part("Exhaust", fighter.transform, 8f, 8f, 0f, -12f));
                manager.targetingEnemyPrefab = fighter;
            }
            if (manager.tortoiseEnemyPrefab == null)
            {
                var tortoise = GroundLevel2StrongShip("TortoiseShip", 64f, 48f, 12f, 60);
                var turret = New("Turret", tortoise.transform);
                turret.AddComponent<TrippleShootingTurret>();
                EnemyGun(turret.transform, Pattern.Spread, 3, 15f, 2f);
                manager.tortoiseEnemyPrefab = tortoise;
            }
            if (manager.hunterEnemyPrefab == null)
            {
                var hunter = GroundLevel2StrongShip("HunterShip", 48f, 32f, 8f, 50);
                var h = hunter.AddComponent<HunterEnemy>();
                (h.aimingRay, h.firingRay) = (GroundLevel2Ray("AimingRay", hunter.transform, 0f, 90f), GroundLevel2Ray("FiringRay", hunter.transform, 2f, 90f));
                manager.hunterEnemyPrefab = hunter;
            }
            if (manager.carrierEnemyPrefab == null)
            {
                var carrier = GroundLevel2StrongShip("CarrierShip", 48f, 96f, 14f, 80);
                carrier.AddComponent<CarrierEnemy>().broadSiders = new[] { 24f, 0f, -24f }.Select(y =>
                {
                    var side = EnemyGun(carrier.transform, Pattern.Circle, 10, 40f, 0.4f).gameObject;
                    side.transform.localPosition = new Vector3(0f, y);
                    side.SetActive(false);
                    return side;
                }).ToArray();
                manager.carrierEnemyPrefab = carrier;
            }
            if (manager.spaceBaseMine == null)
            {
                manager.spaceBaseMine = Enemy("BaseMine", 16f, 16f, 1f, 5, ShipsEnemy, 0f);
                manager.spaceBaseMine.GetComponent<Damageable>().countsAsUnit = false;
                manager.spaceBaseMine.AddComponent<StraightMovingMine>();
            }
            if (manager.carrierMissilePrefab == null)
            {
                var missile = Straight(Enemy("Missile", 8f, 20f, 1f, 5, DestructibleEnemyBullets, 0f));
                missile.tag = "missile";
                missile.GetComponent<Damageable>().countsAsUnit = false;
                missile.AddComponent<DamagingCollision>().damage = 2f;
                manager.carrierMissilePrefab = missile;
            }
        }
    }
}
