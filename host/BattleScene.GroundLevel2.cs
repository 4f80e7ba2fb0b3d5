// gameLevels[5], the second ground level: GroundLevel2Manager with its flying crates and the rotating turrets it
// spawns, and ShieldedBoss. Also what the base levels after it share: the base's mines (MasterLevelManager.spaceBaseMine),
// set by the first level to call for them, the strong ships that hold back the next wave, and the enemies' lasers.
using System;
using UnityEngine;
using static Host.Parts;

namespace Host
{
    public static partial class BattleScene
    {
        static partial void GroundLevel2(Level level)
        {
            GroundLevel2SharedEnemies();
            var l = level.root.AddComponent<GroundLevel2Manager>();
            (l.levelWaveAmount, l.minorSpawnDelay, l.majorSpawnDelay, l.normalModeSlowdown) = (5, 3f, 4f, 2f);   // the owl's transport (wave 3) apart from the middle (wave 2)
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
            if (manager.spaceBaseMine == null)
            {
                manager.spaceBaseMine = Enemy("BaseMine", 16f, 16f, 1f, 5, ShipsEnemy, 0f);
                manager.spaceBaseMine.GetComponent<Damageable>().countsAsUnit = false;
                manager.spaceBaseMine.AddComponent<StraightMovingMine>();
            }
        }
    }
}
