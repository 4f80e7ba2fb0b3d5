using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules the battle's jobs rest on, in the tutorial's quiet first seconds.</summary>
    public class BattleRulesTests
    {
        [Fact]
        public void BulletTakesItsDamageWithTheSessionsModifiersAndGoesBackToThePool()
        {
            Battle.Start(tutorial: true, difficulty: Session.DIFFICULTY_MODE.EASY);
            Damageable enemy = Battle.Enemy(Battle.Manager.transportPrefab, 0f, 0f);

            Battle.Run("hold Attack 0.1");
            Assert.Single(Battle.Bullets());
            Battle.Run("wait 0.5");

            Assert.Equal(8f - 1.5f, enemy.getHp());
            Assert.Empty(Battle.Bullets());
        }

        [Fact]
        public void BulletPassesThroughShipsOfItsOwnSide()
        {
            Battle.Start(tutorial: true, players: 2);
            GameObject second = Battle.Manager.playerShips[1];
            second.transform.position = new Vector3(-100f, -75f);
            Damageable enemy = Battle.Enemy(Battle.Manager.transportPrefab, 100f, -75f);

            Battle.Run("hold Attack 0.1");
            Battle.Run("wait 0.6");

            Damageable passed = second.GetComponent<Damageable>();
            Assert.Equal(passed.maxhp, passed.getHp());
            Assert.Equal(7f, enemy.getHp());
        }

        [Fact]
        public void EnemyOutOfViewTakesNoDamage()
        {
            Battle.Start(tutorial: true);
            Damageable enemy = Battle.Enemy(Battle.Manager.transportPrefab, 420f, 0f);
            Battle.Frames(1);

            GameObject bulletPrefab = Battle.Ship.GetComponentInChildren<UbhLockOnShot>().m_bulletPrefab;
            UbhObjectPool.instance.GetBullet(bulletPrefab, new Vector3(380f, 0f), Quaternion.identity).Shot(270f, 300f, 0f);
            Battle.Run("wait 0.3");

            Assert.Empty(Battle.Bullets()); // it reached the enemy
            Assert.Equal(8f, enemy.getHp());
        }

        [Fact]
        public void EnemyLeavingTheViewGoesBackToThePoolAndIsUsedAgain()
        {
            Battle.Start(tutorial: true);
            Damageable fighter = Battle.Enemy(Battle.Manager.basicFighterPrefab, 300f, 150f, 400f);

            Battle.Run("wait 2");
            Assert.False(fighter.gameObject.activeSelf);

            Assert.Same(fighter, Battle.Enemy(Battle.Manager.basicFighterPrefab, 300f, 150f));
        }
    }
}
