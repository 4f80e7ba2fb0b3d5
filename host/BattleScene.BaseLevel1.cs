// gameLevels[6], the first base level: BaseLevel1Manager with its mine fields (MasterLevelManager.spaceBaseMine) and
// SpiderBoss, whose eyes fall first and whose pilot then opens to fire.
using System;
using System.Linq;
using UnityEngine;
using static Host.Parts;

namespace Host
{
    public static partial class BattleScene
    {
        /// <summary>
        /// GroundLevel2SharedEnemies builds manager.spaceBaseMine only while it is null, so
        /// whichever level reaches it first creates the mine and every later level reuses that same
        /// prefab.
        /// </summary>
        static partial void BaseLevel1(Level level)
        {
            GroundLevel2SharedEnemies();
            var l = level.root.AddComponent<BaseLevel1Manager>();
            (l.levelWaveAmount, l.minorSpawnDelay, l.majorSpawnDelay, l.normalModeSlowdown) = (5, 3f, 4f, 2f);   // the owl's transport (wave 3) apart from the middle (wave 2)
            l.bgColor = new Color(0.15f, 0.15f, 0.2f);
            level.clouds.largePrefabs = Array.Empty<GameObject>();
            // manager.targetingEnemyPrefab is read at this moment, so the spider keeps whatever
            // fighter that field holds when this level is built.
            l.bossPrefab = BaseLevel1Spider(manager.targetingEnemyPrefab);
        }

        static GameObject BaseLevel1Spider(GameObject fighter)
        {
            var boss = Template("Spider", ShipsEnemy);
            Look(boss, 160f, 160f);
            // the body's gauge, which the defeat menu reads on the boss; bullets pass through it
            var gauge = boss.AddComponent<Damageable>();
            (gauge.maxhp, gauge.countsAsUnit, gauge.damagedMaterial) = (20f, false, flash);
            // The collider is the same 160 square as the look, but it stays off, so hits can only
            // land on the eyes and the pilot.
            Box(boss, 160f, 160f).enabled = false;
            var s = boss.AddComponent<SpiderBoss>();
            Transform t = boss.transform;
            s.spiderEyes = New("Eyes", t);
            // The four eyes mirror each other across the body's middle: two at x -60 (y 25 and
            // -25) and two further forward at x -45 (y 55 and -55), all grouped under spiderEyes.
            s.eyes = new[] { (-60f, 25f), (-60f, -25f), (-45f, 55f), (-45f, -55f) }.Select(p =>
            {
                var eye = New("Eye", s.spiderEyes.transform, ShipsEnemy);
                eye.transform.localPosition = new Vector3(p.Item1, p.Item2);
                Damageable d = Body(eye, 16f, 16f, 4f);
                (d.countsAsUnit, d.scoreValue) = (false, 50);
                return d;
            }).ToArray();
            s.pilot = New("Pilot", t, ShipsEnemy);
            s.pilot.transform.localPosition = new Vector3(-30f, 0f);
            // The pilot's own body, not the gauge, becomes mainDamageableForStats.
            s.mainDamageableForStats = Body(s.pilot, 32f, 32f, 20f);
            (s.mainDamageableForStats.countsAsUnit, s.mainDamageableForStats.scoreValue) = (false, 1000);
            s.Stage1Weapons = EnemyGun(t, Pattern.Spread, 3, 20f, 2f).gameObject;
            s.Stage2Weapons = New("Stage2Weapons", t);
            s.Stage2Weapons.AddComponent<HoleCircleTower>();
            EnemyGun(s.Stage2Weapons.transform, Pattern.Circle, 16, 60f, 2f);
            // Legs 0 to 3 sit at x 40 and legs 4 to 7 at x -20; y = 70 - 140·(i % 4)/3 gives 70,
            // 23.3, -23.3 and -70 in each row.
            s.legSparks = Enumerable.Range(0, 8).Select(i => Part("LegSpark", t, 8f, 8f, i < 4 ? 40f : -20f, 70f - 140f * (i % 4) / 3f)).ToArray();
            s.fighterPrefab = fighter;
            (s.spiderChargeClip, s.forwardChargeClip) = (Clip("spiderCharge"), Clip("forwardCharge"));
            return boss;
        }
    }
}
