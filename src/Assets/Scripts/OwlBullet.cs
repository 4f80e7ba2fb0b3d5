/*
 * Hooks the sibling DamagingBullet's hit callback so each spawn's first hit adds an Owl hit to the
 * owning player's bullet progress; player -1 is ignored.
 */
using UnityEngine;

public class OwlBullet : MonoBehaviour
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
        if (playerNum != -1)
        {
            session.bulletProgresses[playerNum].AddOwlHit();
        }
    }
}
