/*
 * Checks three small rule classes on their own, without a battle: leaderboard insertion into a
 * fixed-size list, the hit counter that charges an ally's special, and when a buff ends.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class RulesTests
    {
        [Fact]
        public void LeaderboardKeepsTheTenBestInOrder()
        {
            var board = new Leaderboard();
            board.Add("NEW", 5500);
            board.Add("LOW", 10);

            // The expected scores suggest the board starts at 10000 down to 1000 in steps of 1000.
            // 5500 lands at index 5 and pushes 1000 off the end, while 10 is below the lowest
            // score and is dropped.
            Assert.Equal(Leaderboard.MAX_RECORDS, board.records.Length);
            Assert.Equal(new ulong[] { 10000, 9000, 8000, 7000, 6000, 5500, 5000, 4000, 3000, 2000 },
                System.Array.ConvertAll(board.records, r => r.score));
            Assert.Equal("NEW", board.records[5].description);
        }

        [Fact]
        public void AllySpecialChargesAtItsHitLimitAndStartsOver()
        {
            var progress = new BulletProgressHolder();
            int charged = 0;
            progress.veteranSpecialCharged = () => charged++;

            // The callback fires on the hit that reaches VETERAN_HIT_LIMIT and not before, and the
            // progress then restarts at 0.
            for (int i = 0; i < BulletProgressHolder.VETERAN_HIT_LIMIT - 1; i++) progress.AddVeteranHit();
            Assert.Equal(0, charged);
            progress.AddVeteranHit();
            Assert.Equal(1, charged);
            Assert.Equal(0, progress.veteranBulletProgress);
        }

        [Fact]
        public void TimedBuffEndsAndUntimedBuffLasts()
        {
            var timed = new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, "shield", 1f, null);
            var lasting = new BuffDebuff(BuffDebuff.TYPE.DAMAGE_BUFF, "perk", 0f, new Dictionary<BuffDebuff.VALUE_TYPE, object>());

            // Two steps of 0.6 pass the 1 s length and end the timed buff. A length of 0 never
            // ends, even after 100 s.
            timed.Progress(0.6f);
            Assert.False(timed.ended);
            timed.Progress(0.6f);
            lasting.Progress(100f);

            Assert.True(timed.ended);
            Assert.False(lasting.ended);
        }
    }
}
