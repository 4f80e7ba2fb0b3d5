// gameLevels[3], the second sky level: SkyLevel2Manager with its carrier missiles (rising or falling in sixes, hurting
// what they fly into, other missiles spared by their "missile" tag) and its boss CarrierBoss (rocket doors, broadsiders below half its hit
// points, a shuriken, fighters that burst into a ring of bullets, ads let out through its gate). The carrier ship
// MasterLevelManager shares is set here when still unset.
using System.Linq;
using UnityEngine;
using static Host.Parts;

namespace Host
{
    public static partial class BattleScene
    {
        static partial void SkyLevel2(Level level)
        {
            SkyLevel1Enemies();
            if (manager.carrierMissilePrefab == null)
            {
                // its blow comes before its hull's: what it flies into takes the damage, then it bursts
                var missile = Template("Missile", DestructibleEnemyBullets);
                missile.tag = "missile";
                Look(missile, 8f, 24f);
                Box(missile, 8f, 24f);
                missile.AddComponent<DamagingCollision>().damage = 2f;
                var hull = missile.AddComponent<Damageable>();
                (hull.maxhp, hull.countsAsUnit, hull.coinDropChance, hull.damagedMaterial) = (2f, false, 0f, flash);
                manager.carrierMissilePrefab = Straight(missile);
            }
            if (manager.carrierEnemyPrefab == null)
            {
                manager.carrierEnemyPrefab = Straight(Enemy("CarrierShip", 96f, 48f, 12f, 80));
                manager.carrierEnemyPrefab.GetComponent<Damageable>().bigUnit = true;
                manager.carrierEnemyPrefab.AddComponent<CarrierEnemy>().broadSiders = SkyLevel2Broadsiders(manager.carrierEnemyPrefab.transform);
            }
            var l = level.root.AddComponent<SkyLevel2Manager>();
            (l.levelWaveAmount, l.minorSpawnDelay, l.majorSpawnDelay, l.normalModeSlowdown) = (5, 3f, 6f, 2f);   // the owl's transport (wave 3) apart from the middle (wave 2)
            (l.bgColor, l.rocketsInbound) = (new Color(0.55f, 0.6f, 0.85f), Clip("rocketsInbound"));
            SkyLevel1Far(level, "CloudBank", 240f, 60f);
            l.bossPrefab = SkyLevel2Boss();
        }

        /// <summary>Three guns along a ship's side, off until it fires them one after the other.</summary>
        static GameObject[] SkyLevel2Broadsiders(Transform ship) => new[] { -30f, 0f, 30f }.Select(x =>
        {
            var side = New("Broadsider", ship);
            side.transform.localPosition = new Vector3(x, 0f);
            EnemyGun(side.transform, Pattern.Spread, 5, 12f, 0.4f);
            side.SetActive(false);
            return side;
        }).ToArray();

        static GameObject SkyLevel2Boss()
        {
            var boss = Enemy("Carrier", 200f, 80f, 40f, 1000, ShipsEnemy, 0f);
            boss.GetComponent<Damageable>().countsAsUnit = false;
            var c = boss.AddComponent<CarrierBoss>();
            Transform root = boss.transform;
            (c.rightmostRotationEuler, c.leftMostRotationEuler) = (120f, 90f);
            c.exhaust = Part("Exhaust", root, 24f, 24f, 0f, -110f);
            c.carrierGate = Part("Gate", root, 32f, 8f, 0f, -30f);
            c.rocketDoorsLeft = new[] { -60f, 60f }.Select(y =>
            {
                GameObject door = Part("RocketDoor", root, 12f, 12f, 40f, y);
                EnemyGun(door.transform, Pattern.Line, 2, 0f, 4f);
                door.SetActive(false);
                return door;
            }).ToArray();
            c.broadSiders = SkyLevel2Broadsiders(root);
            c.shuriken = Part("Shuriken", root, 24f, 24f);
            EnemyGun(c.shuriken.transform, Pattern.Circle, 8, 45f, 3f);

            // fighters that leave a ring of bullets where they burst
            var burst = Burst("Shrapnel");
            burst.AddComponent<ShotDispenser>();
            Firing(burst, Shot(burst.transform, enemyBullet, Pattern.Circle, 8, 0f, 120f), true, 1f);
            c.fighterPrefab = Straight(Enemy("ExplosiveFighter", 24f, 16f, 2f, 10));
            c.fighterPrefab.AddComponent<ExplosiveEnemy>().bulletDispenserPrefab = burst;

            c.carrierAd = Enemy("CarrierAd", 24f, 24f, 3f, 20);
            c.carrierAd.AddComponent<CarrierAdBehavior>();
            EnemyGun(c.carrierAd.transform, Pattern.Spread, 3, 15f, 2f);
            return boss;
        }
    }
}
