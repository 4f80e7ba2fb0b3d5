// The levels of the "BattleScene": MasterLevelManager.tutorialLevel and the eight objects of gameLevels, inactive
// until the manager turns one on. This file fills the tutorial and gameLevels[0] (SpaceLevel1Manager, its intro,
// meteors, barricades, transports, the fighters and turrets it spawns, TortoiseBoss). Each later level is filled by
// its partial method below, written in a file of its own; a level nobody fills yet holds a plain GenericLevelManager.
using System.Linq;
using TMPro;
using UnityEngine;
using static Host.Parts;

namespace Host
{
    public static partial class BattleScene
    {
        /// <summary>A level's object as gameLevels holds it, with what every level shares.</summary>
        sealed class Level
        {
            /// <summary>
            /// The level's own object, named "Level1" to "Level8" or "Tutorial"; Join turns it off
            /// once its manager is wired, so nothing under it runs until the manager switches it
            /// on.
            /// </summary>
            public GameObject root;
            /// <summary>The level's background, off until its manager starts; clouds drift in it over a tiled ground.</summary>
            public ParallaxBackground parallax;
            /// <summary>
            /// A child of the background; each level's filler adds its large drifting shapes
            /// (planet, wreck, sky island, cloud bank) to this holder's largePrefabs, next to the
            /// single cloud NewLevel gives it.
            /// </summary>
            public LargeLevelParallaxHolder clouds;
        }

        // gameLevels[1] to [7], filled by later issues in files of their own
        static partial void SpaceLevel2(Level level);
        static partial void SkyLevel1(Level level);
        static partial void SkyLevel2(Level level);
        static partial void GroundLevel1(Level level);
        static partial void GroundLevel2(Level level);
        static partial void BaseLevel1(Level level);
        static partial void BaseLevel2(Level level);

        /// <summary>
        /// Maps a gameLevels index to the method that builds that level; an index outside 0 to 7
        /// fills nothing. A partial method with no implementing declaration has its call removed by
        /// the C# compiler, so such a level keeps only what NewLevel built, and Join then gives it
        /// a plain GenericLevelManager.
        /// </summary>
        static void Fill(int index, Level level)
        {
            switch (index)
            {
                case 0: SpaceLevel1(level); break;
                case 1: SpaceLevel2(level); break;
                case 2: SkyLevel1(level); break;
                case 3: SkyLevel2(level); break;
                case 4: GroundLevel1(level); break;
                case 5: GroundLevel2(level); break;
                case 6: BaseLevel1(level); break;
                case 7: BaseLevel2(level); break;
            }
        }

        /// <summary>
        /// Set first in Levels, before Enemies and any filler runs, because EnemyGun and the boss
        /// weapons build their shots from it.
        /// </summary>
        static GameObject enemyBullet;

        /// <summary>
        /// Builds the tree every level shares: root, then Background holding Clouds and Ground.
        /// Templates take the level's name, so the third level asks for "Level3Cloud" and
        /// "Level3Tile".
        /// </summary>
        static Level NewLevel(string name)
        {
            var level = new Level { root = New(name) };
            level.parallax = New("Background", level.root.transform).AddComponent<ParallaxBackground>();
            // The background stays off here; per its summary, the level's manager turns it on when
            // it starts.
            level.parallax.gameObject.SetActive(false);
            level.clouds = New("Clouds", level.parallax.transform).AddComponent<LargeLevelParallaxHolder>();
            var cloud = Template(name + "Cloud");
            Look(cloud, 60f, 30f);
            level.clouds.cloudPrefabs = new[] { cloud };
            var ground = New("Ground", level.parallax.transform).AddComponent<TileBackgroundLayer>();
            var tile = Template(name + "Tile");
            Look(tile, 200f, 60f);
            ground.tileEntities = new[] { new TileBackgroundEntityConfig(tile, -170f, new Vector2(100f, 30f)) };
            return level;
        }

        /// <summary>The level's manager joined to the scene; a level without one of its own gets a plain one.</summary>
        static GenericLevelManager Join(Level level)
        {
            // Keeps a manager a filler already added, and adds a plain GenericLevelManager only
            // when none is found.
            GenericLevelManager m = level.root.GetComponent<GenericLevelManager>() ?? level.root.AddComponent<GenericLevelManager>();
            (m.masterLevelManager, m.eventManager) = (manager, events);
            // A filler's own choice of parallax wins; only an unset one falls back to the level's
            // background.
            if (m.activeParallax == null) m.activeParallax = level.parallax;
            // Turned off after the fields above are set, so the level lies dormant but wired when
            // the manager takes it.
            level.root.SetActive(false);
            return m;
        }

        /// <summary>
        /// The order matters: the bullet before any gun, the shared enemies before the fillers
        /// (SpaceLevel1 hands manager.basicFighterPrefab to its boss), and the shared paths before
        /// the levels whose followers fly them.
        /// </summary>
        static void Levels(TextMeshProUGUI tutorialText)
        {
            enemyBullet = Bullet("EnemyBullet", EnemyBullets, 1f, 6f, 6f);
            Enemies();
            // by index: the upper and lower swings, the top and bottom rows, then the rows and crossings the later levels fly
            manager.possiblePaths = new[] { Route("UpperPath", 1f), Route("LowerPath", -1f), Route("TopRowPath", 1.25f), Route("BottomRowPath", -1.25f) }
                .Concat(RowPaths()).ToArray();
            Tutorial(tutorialText);
            // Index i gets the object named "Level" + (i + 1), so gameLevels[0] is "Level1" and is
            // filled by SpaceLevel1.
            manager.gameLevels = Enumerable.Range(0, 8).Select(i =>
            {
                Level level = NewLevel("Level" + (i + 1));
                Fill(i, level);
                return Join(level).gameObject;
            }).ToArray();
        }

        // ---------- enemies: the ones the levels share, in MasterLevelManager ----------

        static GameObject Enemy(string name, float w, float h, float hp, ulong score, int layer = ShipsEnemy, float coins = 0.3f)
        {
            // Unless told otherwise an enemy lies on ShipsEnemy and drops a coin with chance 0.3;
            // meteors, barricades and bosses pass 0.
            var go = Template(name, layer);
            Damageable d = Body(go, w, h, hp);
            (d.scoreValue, d.coinDropChance) = (score, coins);
            return go;
        }

        /// <summary>
        /// Returns the same object, so a build can nest inside Straight(Enemy(...)) and still be
        /// stored in one assignment.
        /// </summary>
        static GameObject Straight(GameObject enemy)
        {
            enemy.AddComponent<StraightEnemyMovement>();
            return enemy;
        }

        /// <summary>A gun on a child that keeps firing at the player while it is in view.</summary>
        static UbhShotCtrl EnemyGun(Transform parent, Pattern pattern, int count, float spread, float every, float speed = 150f)
        {
            var go = New("Gun", parent);
            var control = Firing(go, Shot(go.transform, enemyBullet, pattern, count, spread, speed, 90f, true), true, every);
            go.AddComponent<ShootingBoundsController>();
            return control;
        }

        static Path Route(string name, float side)
        {
            // One waypoint shape mirrored or stretched by side, which scales only y: side 1 gives
            // (300,120), (120,140), (-60,60), (-200,100); side -1.25 gives (300,-150), (120,-175),
            // (-60,-75), (-200,-125).
            var path = New(name).AddComponent<Path>();
            path.pathWaypoints = new[] { (300f, 120f), (120f, 140f), (-60f, 60f), (-200f, 100f) }.Select(p =>
            {
                var point = New("Waypoint", path.transform).AddComponent<Waypoint>();
                // The position is set in world space, so it does not depend on where the path
                // object sits.
                point.transform.position = new Vector3(p.Item1, side * p.Item2);
                return point;
            }).ToArray();
            return path;
        }

        /// <summary>A row along the top and one along the bottom, then two crossing the view.</summary>
        static Path[] RowPaths() => new[]
        {
            ("UpperRowPath", new[] { (280f, 110f), (60f, 60f), (-120f, 110f), (-300f, 60f) }),
            ("LowerRowPath", new[] { (280f, -110f), (60f, -60f), (-120f, -110f), (-300f, -60f) }),
            ("DownCrossingPath", new[] { (300f, 150f), (100f, -40f), (-100f, -120f), (-300f, -60f) }),
            ("UpCrossingPath", new[] { (300f, -150f), (100f, 40f), (-100f, 120f), (-300f, 60f) }),
        }.Select(p =>
        {
            // These four follow the four Route paths in possiblePaths, at indices 4 to 7 in the
            // order listed: UpperRowPath, LowerRowPath, DownCrossingPath, UpCrossingPath.
            var path = New(p.Item1).AddComponent<Path>();
            path.pathWaypoints = p.Item2.Select(xy =>
            {
                var point = New("Waypoint", path.transform).AddComponent<Waypoint>();
                point.transform.position = new Vector3(xy.Item1, xy.Item2);
                return point;
            }).ToArray();
            return path;
        }).ToArray();

        static GameObject GunPlatform()
        {
            // The platform carries the score and is the wave's unit; the turret on it is a
            // separate target.
            var platform = Enemy("GunPlatform", 48f, 48f, 6f, 40);
            platform.AddComponent<WaypointFollower>();
            platform.AddComponent<PlatformBaseBehavior>();
            var turret = New("PlatformTurret", platform.transform, ShipsEnemy);
            // The turret takes hits but does not count as a unit, so a wave's count rests on the
            // platform alone.
            Body(turret, 24f, 24f, 3f).countsAsUnit = false;
            turret.AddComponent<PlatformTurretBehavior>();
            EnemyGun(turret.transform, Pattern.Wave, 2, 20f, 2.5f);
            return platform;
        }

        /// <summary>A ship holding two turrets; once both fall it burns down.</summary>
        static GameObject Guardship()
        {
            // Its two turrets sit 12 above and 12 below the hull's centre, each firing a single
            // line every 2 seconds.
            var ship = Enemy("Guardship", 64f, 40f, 6f, 100);
            ship.AddComponent<FollowerShip>();
            ship.AddComponent<CannonShip>();
            foreach (var (name, y) in new[] { ("PlatformTurret1", 12f), ("PlatformTurret2", -12f) })
            {
                var turret = New(name, ship.transform, ShipsEnemy);
                turret.transform.localPosition = new Vector3(0f, y);
                Body(turret, 16f, 16f, 2f).countsAsUnit = false;
                EnemyGun(turret.transform, Pattern.Line, 1, 0f, 2f);
            }
            return ship;
        }

        /// <summary>
        /// The first space level's boss drops no coins and counts as no unit. The fighter it is
        /// given is the shared basic fighter, which it keeps in fighterPrefab.
        /// </summary>
        static GameObject Tortoise(GameObject fighter)
        {
            var boss = Enemy("Tortoise", 160f, 100f, 40f, 500, ShipsEnemy, 0f);
            boss.GetComponent<Damageable>().countsAsUnit = false;
            var t = boss.AddComponent<TortoiseBoss>();
            // Exhausts 55 above and below the centre of the boss.
            t.exhausts = new[] { Part("Exhaust1", boss.transform, 20f, 20f, 0f, -55f), Part("Exhaust2", boss.transform, 20f, 20f, 0f, 55f) };
            // Each stage has its own gun child, and the stages grow: a 3-shot spread, then a
            // 5-shot spread, then a 12-shot circle.
            t.stage1Cannons = EnemyGun(boss.transform, Pattern.Spread, 3, 15f, 2f).gameObject;
            t.stage2Cannons = EnemyGun(boss.transform, Pattern.Spread, 5, 12f, 2f).gameObject;
            t.stage3Cannons = EnemyGun(boss.transform, Pattern.Circle, 12, 40f, 3f).gameObject;
            // Two turrets at 35 and -35, each with 4 hit points and worth 50 points, not counted
            // as units.
            t.stage1turrets = new[] { 35f, -35f }.Select(y =>
            {
                var turret = New("Turret", boss.transform, ShipsEnemy);
                turret.transform.localPosition = new Vector3(0f, y);
                Damageable d = Body(turret, 24f, 24f, 4f);
                (d.countsAsUnit, d.scoreValue) = (false, 50);
                return d;
            }).ToArray();
            t.stage2Shields = New("ShieldLinks", boss.transform).AddComponent<ParticleAttractorSpawner>();
            // The particle template the shield spawner releases every 0.5 seconds; it moves at 200
            // and stops within 10 of its target.
            var link = Template("ShieldLink").AddComponent<FollowingParticle>();
            (link.speed, link.stopDistanceTreshold) = (200f, 10f);
            (t.stage2Shields.particlePrefab, t.stage2Shields.spawnInterval) = (link, 0.5f);
            (t.guardshipPrefab, t.fighterPrefab) = (Guardship(), fighter);
            return boss;
        }

        static void Enemies()
        {
            // Every prefab the shared waves use is built here once and stored on the manager.
            manager.basicFighterPrefab = Straight(Enemy("Fighter", 24f, 16f, 1f, 5));
            var gunFighter = Straight(Enemy("GunFighter", 24f, 16f, 2f, 10));
            // The charger sits on a child of the gun fighter and needs its StraightEnemyMovement,
            // which exists only because Straight ran on the line above.
            var charger = New("Charger", gunFighter.transform).AddComponent<ChargingShot>();
            charger.ps = New("Glow", charger.transform).AddComponent<ParticleSystem>();
            charger.shotControls = Firing(charger.gameObject, Shot(charger.transform, enemyBullet, Pattern.Line, 1, 0f, 180f, 90f, true));
            (charger.movement, charger.startShootingMin, charger.startShootingMax) = (gunFighter.GetComponent<StraightEnemyMovement>(), 0.5f, 1.5f);
            (charger.shotChargeTime, charger.looping, charger.reloadTime) = (0.5f, true, 2f);
            manager.shootingFighterPrefab = gunFighter;
            manager.basicSinFighter = Enemy("SinFighter", 24f, 16f, 1f, 5);
            manager.basicSinFighter.AddComponent<SinEnemyMovement>();
            manager.waypointFollowerNonShootingFighterPrefab = Enemy("PathFighter", 24f, 16f, 1f, 5);
            manager.waypointFollowerNonShootingFighterPrefab.AddComponent<WaypointFollower>();
            manager.waypointFollowerShootingFighterPrefab = Enemy("PathGunFighter", 24f, 16f, 2f, 10);
            manager.waypointFollowerShootingFighterPrefab.AddComponent<WaypointFollower>();
            EnemyGun(manager.waypointFollowerShootingFighterPrefab.transform, Pattern.Line, 1, 0f, 1.5f);
            manager.doubleBarrelGunPlatformPrefab = GunPlatform();
            manager.minePrefab = Enemy("Mine", 16f, 16f, 1f, 5);
            manager.minePrefab.AddComponent<Mine>();
            manager.razorShipPrefab = Enemy("Razor", 32f, 32f, 3f, 20);
            var razor = manager.razorShipPrefab.AddComponent<RotatingRazor>();
            (razor.razorTop, razor.damageable) = (Part("Blade", razor.transform, 32f, 32f), razor.GetComponent<Damageable>());
            manager.blockingShipPrefab = Straight(Enemy("Blocker", 32f, 48f, 4f, 20));
            manager.transportPrefab = Straight(Enemy("Transport", 64f, 32f, 8f, 50, ShipsEnemy, 1f));
            manager.redMeteorPrefab = Straight(Enemy("RedMeteor", 32f, 32f, 3f, 5, NeutralObstacles, 0f));
            manager.blueMeteorPrefab = Straight(Enemy("BlueMeteor", 32f, 32f, 3f, 5, NeutralObstacles, 0f));
            // Meteors take hits and give score but never count as wave units.
            foreach (var meteor in new[] { manager.redMeteorPrefab, manager.blueMeteorPrefab }) meteor.GetComponent<Damageable>().countsAsUnit = false;
        }

        // ---------- the tutorial ----------

        static void Tutorial(TextMeshProUGUI text)
        {
            // Built like a game level, so its templates are named "TutorialCloud" and
            // "TutorialTile".
            Level level = NewLevel("Tutorial");
            var t = level.root.AddComponent<TutorialLevelmanager>();
            (t.userText, t.bgColor, t.minorSpawnDelay) = (text, new Color(0.1f, 0.3f, 0.2f), 3f);
            t.coinPrefab = Coin("TutorialCoin", false, 2);
            t.simulationEnemyPrefab = Straight(Enemy("Simulation", 24f, 16f, 2f, 5, ShipsEnemy, 0f));
            t.levelEndPrefab = Collectable("TutorialEnd", true);
            // Stored apart from gameLevels; Join wires it into the scene and turns it off like the
            // others.
            manager.tutorialLevel = Join(level).gameObject;
        }

        // ---------- gameLevels[0]: the first space level ----------

        static void SpaceLevel1(Level level)
        {
            // Four waves, with spawn delays of 3 and 6 seconds.
            var l = level.root.AddComponent<SpaceLevel1Manager>();
            (l.levelWaveAmount, l.minorSpawnDelay, l.majorSpawnDelay, l.normalModeSlowdown) = (4, 3f, 6f, 2f);
            (l.bgColor, l.parallaxHolder) = (new Color(0.05f, 0.05f, 0.15f), level.clouds);
            var planet = Template("Planet");
            Look(planet, 120f, 120f);
            level.clouds.largePrefabs = new[] { planet };
            Transform root = level.root.transform;
            l.mainSpaceBackground = Part("Nebula", root, 1400f, 400f);
            l.secondarySpaceBackground = Part("Stars", root, 1400f, 400f);
            // The station is placed at x -260 and scaled eight times in both axes.
            l.spaceStation = Part("SpaceStation", root, 40f, 30f, -260f).transform;
            l.spaceStation.localScale = new Vector3(8f, 8f, 1f);
            l.targetBossPos = New("BossView", root).transform;
            l.targetBossPos.position = new Vector3(150f, 0f);
            l.speedLines = Part("SpeedLines", root, 700f, 300f);
            var tracer = Bullet("Tracer", PlayerBullets, 0f);
            // Two escorts at y 90 and -90 that fire tracer bullets on the player-bullet layer
            // every 0.8 seconds, as decoration.
            l.decorativeGuardships = new[] { 90f, -90f }.Select(y =>
            {
                var escort = Part("Escort", root, 64f, 40f, -150f, y);
                var gun = New("Gun", escort.transform);
                Firing(gun, Shot(gun.transform, tracer, Pattern.Line, 3, 0f, 500f), true, 0.8f);
                return escort;
            }).ToArray();
            // A tall obstacle of 20 hit points on NeutralObstacles that drops no coins; like the
            // meteors, it does not count as a wave unit.
            l.barricadePrefab = Straight(Enemy("Barricade", 32f, 128f, 20f, 10, NeutralObstacles, 0f));
            l.barricadePrefab.GetComponent<Damageable>().countsAsUnit = false;
            // Reads the basic fighter that Enemies stored, so this filler depends on Enemies
            // having run first.
            l.bossPrefab = Tortoise(manager.basicFighterPrefab);
            (l.shake1, l.shake2, l.shake3, l.enginesStart) = (Clip("shake1"), Clip("shake2"), Clip("shake3"), Clip("engines"));
        }
    }
}
