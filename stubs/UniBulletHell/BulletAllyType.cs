// Stand-in for Uni Bullet Hell (as the project modified it): the side that fired a bullet. The values follow
// the game's AllyDescriptor.AType one for one, as the game casts between them.
namespace UBlockhead
{
    public enum BulletAllyType
    {
        Player = 0,
        AlligatorPriest = 1,
        GentlemanSnake = 2,
        HumanVeteran = 3,
        OxelgSamurai = 4,
        OwlBrute = 5,
        UnkillableGirl = 6,
        Tutorial = 7,
        None = 8
    }
}
