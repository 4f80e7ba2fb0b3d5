// The player's fleet in the "BattleScene": a prefab for each ship in MasterLevelManager.availableShips with its
// special, for each ally in availableFollowers with its gun and special, for each weapon in BonusHandler's arrays,
// and their bullets. Guns fire through the bullet asset's shots at absolute angles: 270 is to the right.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static WeaponDescriptor.WEAPON_TYPE;
using static Host.Parts;

namespace Host
{
    public static partial class BattleScene
    {
        /// <summary>
        /// The shapes Shot can build; any value its switch does not name falls to the linear shot.
        /// </summary>
        enum Pattern { Line, Spread, Wave, Circle }

        /// <summary>
        /// Shot's default angle, so every shot built without an angle and not aimed flies this way.
        /// </summary>
        const float Right = 270f;

        /// <summary>A fired bullet: the asset's UbhBullet and the game's DamagingBullet on one object, long along its flight.</summary>
        static GameObject Bullet(string name, int layer, float damage, float w = 4f, float h = 10f)
        {
            var go = Template(name, layer);
            // w is the width and h the length, so the default bullet is 4 wide and 10 long; Box
            // gets the same numbers, so the collider matches the look.
            Look(go, w, h);
            Box(go, w, h);
            var flight = go.AddComponent<UbhBullet>();
            var hit = go.AddComponent<DamagingBullet>();
            hit.damage = damage;
            // DamagingBullet is linked to the UbhBullet on its own object, so the pair always
            // travels as one prefab.
            hit.currentBullet = flight;
            return go;
        }

        /// <summary>A shot of the bullet asset on a child: at an angle, or at the "Player"-tagged ship when aimed.</summary>
        static UbhBaseShot Shot(Transform parent, GameObject bullet, Pattern pattern, int count, float spread, float speed, float angle = Right, bool aimed = false)
        {
            var go = New("Shot", parent);
            UbhLockOnShot shot;
            // Each case fills only the fields of its own shot type; the fields they share are set
            // after the switch through the UbhLockOnShot base.
            switch (pattern)
            {
                case Pattern.Spread: var n = go.AddComponent<UbhSpreadNwayLockOnShot>(); (n.m_wayNum, n.m_betweenAngle) = (count, spread); shot = n; break;
                // Every Wave shot gets the same wave speed and range of 12; spread is the angle
                // between its ways.
                case Pattern.Wave: var w = go.AddComponent<UbhSinWaveBulletNwayLockOnShot>(); (w.m_wayNum, w.m_betweenAngle, w.m_waveSpeed, w.m_waveRangeSize) = (count, spread, 12f, 12f); shot = w; break;
                // For Circle, spread is the hole's size, not an angle between bullets; the calls
                // in this file pass 0.
                case Pattern.Circle: var c = go.AddComponent<UbhHoleCircleLockOnShot>(); c.m_holeSize = spread; shot = c; break;
                // Line fires its bullets one after another, 0.06 s apart, not side by side.
                default: var l = go.AddComponent<UbhLinearLockOnShot>(); l.m_betweenDelay = 0.06f; shot = l; break;
            }
            (shot.m_bulletPrefab, shot.m_bulletNum, shot.m_bulletSpeed, shot.m_angle, shot.m_setTargetFromTag) = (bullet, count, speed, angle, aimed);
            return shot;
        }

        /// <summary>The shot control: weapons fire one round a trigger pull, enemy guns keep firing from the start.</summary>
        static UbhShotCtrl Firing(GameObject go, UbhBaseShot shot, bool byItself = false, float every = 0.1f)
        {
            var control = go.AddComponent<UbhShotCtrl>();
            (control.m_startOnAwake, control.m_loop, control.m_startOnAwakeDelay) = (byItself, byItself, every / 2f);
            // The list holds a single shot, and every is its after-delay, which is the gap between
            // rounds when looping.
            control.m_shotList.Add(new UbhShotCtrl.ShotInfo { m_shotObj = shot, m_afterDelay = every });
            return control;
        }

        /// <summary>A burst gun on its own object firing that pattern of bullets.</summary>
        static BurstGun Gun(GameObject go, GameObject bullet, Pattern pattern, int count, float spread, float reload, float speed = 600f)
        {
            var gun = go.AddComponent<BurstGun>();
            (gun.RELOAD_TIME, gun.moveSpeedPercentageChange, gun.gunSound) = (reload, 0.2f, new[] { Clip("shot") });
            // byItself stays false, so this control does not fire on awake; bullet speed defaults
            // to 600.
            Firing(go, Shot(go.transform, bullet, pattern, count, spread, speed));
            return gun;
        }

        // ---------- weapons ----------

        static readonly (WeaponDescriptor.WEAPON_TYPE type, string name, Pattern pattern, int count, float spread, float reload, float damage)[] Guns =
        {
            (PLAYER_NORMAL, "Blaster", Pattern.Line, 1, 0f, 0.25f, 1f),
            (PLAYER_HEAVY, "Heavy gun", Pattern.Line, 1, 0f, 0.4f, 2f),
            (PLAYER_BLASTER, "Twin blaster", Pattern.Spread, 2, 6f, 0.3f, 1f),
            (PLAYER_BASIC_SHOTGUN, "Shotgun", Pattern.Spread, 4, 10f, 0.45f, 1f),
            (PLAYER_SINGUN, "Sine gun", Pattern.Wave, 1, 0f, 0.25f, 1f),
            (PLAYER_MEGAGUN, "Mega gun", Pattern.Line, 3, 0f, 0.35f, 1f),
            (TRIPPLESHOT, "Triple shot", Pattern.Spread, 3, 10f, 0.3f, 1f),
            (SHOTGUN, "Scatter gun", Pattern.Spread, 6, 12f, 0.5f, 1f),
            (BLASTER, "Heavy blaster", Pattern.Line, 1, 0f, 0.2f, 1.5f),
            (SNIPER_BLASTER, "Sniper blaster", Pattern.Line, 1, 0f, 0.6f, 4f),
            (SPREAD_GUN, "Spread gun", Pattern.Spread, 5, 15f, 0.4f, 1f),
            (DIVIDING_GUN, "Dividing gun", Pattern.Line, 1, 0f, 0.5f, 1f),
            (MINIGUN, "Minigun", Pattern.Line, 1, 0f, 0.1f, 0.5f),
            (WAVEGUN, "Wave gun", Pattern.Wave, 3, 12f, 0.35f, 1f),
            (BOOMERANG, "Boomerang", Pattern.Line, 1, 0f, 0.5f, 2f),
        };

        static GameObject Weapon(WeaponDescriptor.WEAPON_TYPE type, string name, WeaponRegistrator registrator)
        {
            (registrator.wType, registrator.wName) = (type, name);
            // Every weapon sits 16 above its holder's origin. wType is also what Weapons reads to
            // split the guns into their lists.
            registrator.transform.localPosition = new Vector3(0f, 16f);
            // The returned object is the one holding the weapon component, which for bullet guns
            // is also the template holding the gun and its shot control.
            return registrator.gameObject;
        }

        static GameObject BulletWeapon((WeaponDescriptor.WEAPON_TYPE type, string name, Pattern pattern, int count, float spread, float reload, float damage) g)
        {
            // The damage lives on the bullet prefab, not on the gun: it is the last column of the
            // Guns table.
            GameObject bullet = Bullet(g.name + " bullet", PlayerBullets, g.damage);
            // Only the Boomerang's bullet spins; otherwise its row is a plain single-bullet Line
            // gun.
            if (g.type == BOOMERANG) bullet.AddComponent<RotatingProjectile>().turnSpeed = 720f;
            if (g.type == DIVIDING_GUN)
            {
                // on a hit the bullet leaves a dispenser that fires a ring and goes back to the pool after a second
                GameObject dispenser = Burst("Divider");
                dispenser.AddComponent<ShotDispenser>();
                // The dispenser's control starts by itself with a 1 s gap, so it fires its first
                // ring of eight 0.5-damage shards at speed 300 half a second after it appears.
                Firing(dispenser, Shot(dispenser.transform, Bullet("Shard", PlayerBullets, 0.5f), Pattern.Circle, 8, 0f, 300f), true, 1f);
                bullet.AddComponent<ExplodingBullet>().bulletDispenserPrefab = dispenser;
            }
            // The weapon is a fresh template named after the table row. The BurstGun and its shot
            // control sit on it, and the shot sits on a child.
            var go = Template(g.name);
            return Weapon(g.type, g.name, Gun(go, bullet, g.pattern, g.count, g.spread, g.reload));
        }

        static GameObject Railgun()
        {
            var go = Template("Railgun");
            var gun = go.AddComponent<HitscanGun>();
            (gun.damage, gun.reloadTime) = (3f, 0.5f);
            // The railgun hurts through a short-lived explosion on the player's bullet layer: a
            // circle of radius 12 whose DamagingBullet lasts 0.2.
            gun.damagingExplosionPrefab = Template("Rail hit", PlayerBullets);
            gun.damagingExplosionPrefab.AddComponent<CircleCollider2D>().radius = 12f;
            gun.damagingExplosionPrefab.AddComponent<DamagingBullet>().lifeTime = 0.2f;
            var ray = New("Ray", go.transform).AddComponent<RailgunEffect>();
            ray.ps = ray.gameObject.AddComponent<ParticleSystem>();
            // Both the particle system and the single line renderer sit on the Ray child, next to
            // the RailgunEffect that uses them.
            ray.lr = new[] { ray.gameObject.AddComponent<LineRenderer>() };
            gun.weaponEffect = ray;
            return Weapon(HITSCANGUN, "Railgun", gun);
        }

        static GameObject Laser(WeaponDescriptor.WEAPON_TYPE type, string name, float damage)
        {
            var go = Template(name);
            var weapon = go.AddComponent<LaserWeapon>();
            // Lasers use 0.5 here, where bullet guns use 0.2.
            weapon.moveSpeedPercentageChange = 0.5f;
            // the ray runs along its right, the ship's up
            var ray = New("Ray", go.transform).AddComponent<LaserRay>();
            ray.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            ray.laserStart = Part("Start", ray.transform, 8f, 8f);
            ray.laserMiddle = Part("Middle", ray.transform, 1f, 6f);
            ray.laserEnd = Part("End", ray.transform, 8f, 8f);
            // Only the middle sprite is listed in laserWhite, not the start or end caps.
            ray.laserWhite = new[] { ray.laserMiddle.GetComponent<SpriteRenderer>() };
            (ray.laserDamage, ray.targetableLayers) = (damage, new[] { "ShipsEnemy", "GroundEnemy", "NeutralObstacles" });
            weapon.laserRay = ray;
            return Weapon(type, name, weapon);
        }

        static void Weapons()
        {
            GameObject[] guns = Guns.Select(BulletWeapon).ToArray();
            // Rows whose type is in PlayerGuns become normalWeapons: the six from Blaster to Mega
            // gun.
            bonus.normalWeapons = guns.Where(g => Array.IndexOf(PlayerGuns, g.GetComponent<WeaponRegistrator>().wType) >= 0).ToArray();
            // Except keeps the table's order for the other nine rows, and the railgun is appended
            // last, so bulletWeapons holds ten weapons.
            bonus.bulletWeapons = guns.Except(bonus.normalWeapons).Append(Railgun()).ToArray();
            // The two lasers differ only in type, name and damage: 3 and 6.
            bonus.laserWeapons = new[] { Laser(MINILASER, "Small laser", 3f), Laser(HUGELASER, "Big laser", 6f) };
        }

        /// <summary>
        /// Membership in this list, not a row's place in the Guns table, decides which guns count
        /// as normal weapons.
        /// </summary>
        static readonly WeaponDescriptor.WEAPON_TYPE[] PlayerGuns = { PLAYER_NORMAL, PLAYER_HEAVY, PLAYER_BLASTER, PLAYER_BASIC_SHOTGUN, PLAYER_SINGUN, PLAYER_MEGAGUN };

        // ---------- ships ----------

        static GameObject Ship(ShipDescriptor.SHIP_TYPE type, Action<GameObject, ShipControls> special)
        {
            // The enum's number names the ship and its turn sprites: a type with value 2 gives
            // "Ship2", "Ship2Left" and "Ship2Right".
            int n = (int)type;
            var ship = Template("Ship" + n, Player);
            // Aimed enemy shots find the ship through this tag.
            ship.tag = "Player";
            Body(ship, 32f, 24f, 20f).countsAsUnit = false;
            var controls = ship.AddComponent<ShipControls>();
            ship.AddComponent<PlayerDeathHandler>();
            var visuals = ship.AddComponent<ShipVisuals>();
            (visuals.sc, visuals.pNum) = (controls, 0);
            (visuals.normalSprite, visuals.leftTurnSprite, visuals.rightTurnSprite) =
                (ship.GetComponent<SpriteRenderer>().sprite, new Sprite("Ship" + n + "Left", 32f, 24f), new Sprite("Ship" + n + "Right", 32f, 24f));
            visuals.exhausts = new[] { Part("Exhaust", ship.transform, 8f, 8f, 0f, -16f) };
            // The special runs last, so the body, ShipControls and visuals are already on the
            // ship; the sixth ship's shield uses those controls as parentShip.
            special(ship, controls);
            return ship;
        }

        /// <summary>A child that stops enemy bullets.</summary>
        static GameObject Shield(string name, Transform parent, float radius)
        {
            // The sprite's side is twice the radius, so the look and the circle collider cover the
            // same area, on the PlayerShield layer.
            var go = Part(name, parent, 2f * radius, 2f * radius, 0f, 0f, PlayerShield);
            go.AddComponent<CircleCollider2D>().radius = radius;
            return go;
        }

        /// <summary>
        /// One entry per ship type; Fleet builds availableShips in this order.
        /// </summary>
        static readonly (ShipDescriptor.SHIP_TYPE type, Action<GameObject, ShipControls> special)[] ShipSpecials =
        {
            (ShipDescriptor.SHIP_TYPE.BASIC, (ship, sc) =>
            {
                var s = ship.AddComponent<FirstPlayerShip>();
                (s.shield, s.specialAudio) = (Shield("Shield", ship.transform, 30f), Clip("shield"));
            }),
            (ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE, (ship, sc) =>
            {
                var s = ship.AddComponent<SecondPlayerShip>();
                var dispenser = New("Countermeasures", ship.transform);
                // A ring of 12 countermeasures, each worth 1 damage, flying at 300. byItself is
                // false, so this control does not fire on awake.
                s.counterMeasureDispenser = Firing(dispenser, Shot(dispenser.transform, Bullet("Countermeasure", PlayerBullets, 1f), Pattern.Circle, 12, 0f, 300f));
                s.specialAudio = Clip("countermeasures");
            }),
            (ShipDescriptor.SHIP_TYPE.SHIP_THREE, (ship, sc) => ship.AddComponent<ThirdPlayerShip>().specialAudio = Clip("heal")),
            (ShipDescriptor.SHIP_TYPE.SHIP_FOUR, (ship, sc) =>
            {
                var s = ship.AddComponent<FourthPlayerShip>();
                s.flameShield = Part("FlameShield", ship.transform, 60f, 60f);
                s.damagingExplosionPrefab = Template("FlameBurst", PlayerBullets);
                Look(s.damagingExplosionPrefab, 120f, 120f);
                // The burst's 60 radius matches its 120 square look, and its DamagingBullet lasts
                // 0.3.
                s.damagingExplosionPrefab.AddComponent<CircleCollider2D>().radius = 60f;
                s.damagingExplosionPrefab.AddComponent<DamagingBullet>().lifeTime = 0.3f;
                s.specialAudio = Clip("jump");
            }),
            (ShipDescriptor.SHIP_TYPE.SHIP_FIVE, (ship, sc) =>
            {
                var s = ship.AddComponent<FifthPlayerShip>();
                // a drone whose child shield turns and drifts forward
                s.shieldPrefab = Template("ShieldDrone");
                // The FifthShipShield goes on the shield child, not on the drone's root object.
                Shield("Shield", s.shieldPrefab.transform, 12f).AddComponent<FifthShipShield>();
                s.specialShieldEffect = Template("AllyShield");
                Look(s.specialShieldEffect, 40f, 40f);
                s.specialAudio = Clip("drones");
            }),
            (ShipDescriptor.SHIP_TYPE.SHIP_SIX, (ship, sc) =>
            {
                var s = ship.AddComponent<SixthPlayerShip>();
                s.shield = Shield("Shield", ship.transform, 30f);
                // parentShip is the ship's own ShipControls, which Ship added before this special
                // ran.
                s.shield.AddComponent<SixthShipShield>().parentShip = sc;
                s.specialAudio = Clip("shield");
            }),
        };

        // ---------- allies ----------

        static readonly (AllyDescriptor.AType type, string name, Type follower, Type bulletHit)[] Allies =
        {
            (AllyDescriptor.AType.ALLIGATOR_PRIEST, "Priest", typeof(FollowerPriest), typeof(PriestBullet)),
            (AllyDescriptor.AType.GENTLEMAN_SNAKE, "Snake", typeof(FollowerSnake), typeof(SnakeBullet)),
            (AllyDescriptor.AType.HUMAN_VETERAN, "Veteran", typeof(FollowerVeteran), typeof(VeteranBullet)),
            (AllyDescriptor.AType.OXELG_SAMURAI, "Samurai", typeof(FollowerSamurai), typeof(XelgBullet)),
            (AllyDescriptor.AType.OWL_BRUTE, "Owl", typeof(FollowerOwl), typeof(OwlBullet)),
            (AllyDescriptor.AType.UNKILLABLE_GIRL, "Girl", typeof(FollowerGirl), typeof(GirlBullet)),
            (AllyDescriptor.AType.TUTORIAL, "Drone", null, null),
        };

        static GameObject Ally((AllyDescriptor.AType type, string name, Type follower, Type bulletHit) a)
        {
            var ally = Template(a.name, Player);
            Body(ally, 24f, 18f, 5f).countsAsUnit = false;
            ally.AddComponent<FollowerShip>();
            ally.AddComponent<ShipVisuals>();
            ally.AddComponent<AllyDeathHandler>().allyType = a.type;
            var bullet = Bullet(a.name + " bullet", PlayerBullets, 1f);
            // bulletHit is added by type, so each ally's bullet gets its own hit component; the
            // drone's entry is null, so its bullet gets none.
            if (a.bulletHit != null) bullet.AddComponent(a.bulletHit);
            var gunObject = New("Gun", ally.transform);
            gunObject.transform.localPosition = new Vector3(0f, 12f);
            // The basic gun sits 12 above the ally and fires one bullet every 0.5.
            BurstGun gun = Gun(gunObject, bullet, Pattern.Line, 1, 0f, 0.5f);
            // The tutorial drone has no follower type, so it stops here with only its basic gun.
            if (a.follower == null) return ally;

            var advanced = New("AdvancedGun", ally.transform);
            // The advanced gun uses the same bullet as the basic gun but fires a 3-way spread 10
            // apart, and it starts inactive.
            var advancedGun = Gun(advanced, bullet, Pattern.Spread, 3, 10f, 0.5f);
            advanced.SetActive(false);
            var salvo = New("Salvo", gunObject.transform);
            // The salvo sits under the basic gun's object and fires 7 bullets 8 apart at speed
            // 500. byItself is false, so it does not fire on awake.
            UbhShotCtrl salvoControl = Firing(salvo, Shot(salvo.transform, bullet, Pattern.Spread, 7, 8f, 500f));
            GameObject orb = Part("Orb", ally.transform, 10f, 10f);
            orb.SetActive(false);
            // AddComponent returns the new follower, and the pattern match fills that type's
            // fields. Every follower type handled here gets advancedGun.
            switch (ally.AddComponent(a.follower))
            {
                case FollowerPriest p: (p.orb, p.advancedGun) = (orb, advancedGun); break;
                case FollowerGirl g: (g.orb, g.advancedGun) = (orb, advancedGun); break;
                case FollowerVeteran v: (v.salvo, v.advancedGun, v.specialCharged) = (salvoControl, advancedGun, Clip("salvo")); break;
                case FollowerSamurai s: (s.salvo, s.advancedGun, s.specialCharged) = (salvoControl, advancedGun, Clip("salvo")); break;
                case FollowerOwl o:
                    o.advancedGun = advancedGun;
                    o.healPrefab = Template("HealOrb");
                    Look(o.healPrefab, 10f, 10f);
                    break;
                case FollowerSnake s:
                    (s.burstGun, s.advancedGun) = (gun, advancedGun);
                    s.specialBulletPrefab = Template("SnakeSpecial", PlayerBullets);
                    Look(s.specialBulletPrefab, 24f, 24f);
                    s.specialBulletPrefab.AddComponent<CircleCollider2D>().radius = 12f;
                    s.specialBulletPrefab.AddComponent<SnakeSpecialBullet>();
                    var hit = s.specialBulletPrefab.AddComponent<DamagingBullet>();
                    (hit.damage, hit.lifeTime) = (5f, 10f);
                    break;
            }
            return ally;
        }

        static void Fleet()
        {
            // Weapons runs first, filling bonus's weapon lists before the ships and allies are
            // built.
            Weapons();
            // Each call builds a new prefab for every ShipSpecials entry and pairs it with its
            // type, in the table's order.
            manager.availableShips = ShipSpecials.Select(s => new MasterLevelManager.PlayerShipPrefabDescriptor { shipType = s.type, prefab = Ship(s.type, s.special) }).ToArray();
            // Allies are built in the Allies table's order, the drone included, with the same
            // fresh-prefab rule as the ships.
            manager.availableFollowers = Allies.Select(a => new MasterLevelManager.FollowerDescriptor { ally = a.type, allyPrefab = Ally(a) }).ToArray();
        }
    }
}
