/*
 * Hooks the sibling DamagingBullet's hit callback so each spawn's first hit adds a Priest hit to
 * the bullet progress of the player number it reports.
 */
using UnityEngine;

public class PriestBullet : MonoBehaviour
{
    Session session;
    DamagingBullet dBullet;
    public void Start()
    {
        session = Session.getInstance();
        dBullet = GetComponent<DamagingBullet>();
        dBullet.hitTargetCallback = OnHit;
    }

    public void OnHit(int playerNum, Damageable damageable)
    {
        session.bulletProgresses[playerNum].AddPriestHit();
    }
}
