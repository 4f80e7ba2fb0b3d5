/*
 * Base component for ship weapons. OnEnable finds the UbhShotCtrl, and Init ties the weapon to its
 * ship, owner and player; for a PLAYER owner, Init also records wType as the player's selected
 * weapon in the Session. OnShot and OnReload play a random clip from their arrays, and
 * GetReloadModifier multiplies pickup and buff factors. Init must run before GetReloadModifier,
 * which uses the session and ownerDamageable that Init sets.
 */
using UnityEngine;

public class WeaponRegistrator : MonoBehaviour
{
    public string wName;
    protected UbhShotCtrl shotControl;
    public ShipControls activeShipControls;
    public WeaponDescriptor.WEAPON_TYPE wType;

    /* AUDIO */
    public AudioClip[] gunSound;                       // AUDIO
    public AudioClip[] reloadSound;                    // AUDIO
    public float gunVolume  = 1;
    public float reloadVolume = 1;
    /// <summary>
    /// Stays -1 until Init copies the ship's player number.
    /// </summary>
    public int playerNum = -1;
    public AllyDescriptor.AType ownerType;
    private Session session;
    protected Damageable ownerDamageable;

    public void OnEnable()
    {
        shotControl = GetComponent<UbhShotCtrl>();
    }

    public void Init(ShipControls parentShipControls, Damageable _ownerDamageable, AllyDescriptor.AType _ownerType)
    {
        activeShipControls = parentShipControls;
        playerNum = parentShipControls.playerNum;
        ownerType = _ownerType;
        // Runs before session and ownerDamageable are assigned, so an override that reads them
        // gets null on the first Init.
        OnShipControlsSet();
        session = Session.getInstance();
        if (ownerType == AllyDescriptor.AType.PLAYER)
        {
            Debug.Log("Equiping Player Weapon: " + gameObject.name + " wType: " + wType);
            session.players[parentShipControls.playerNum].selectedWeapon = this.wType;
        }
        ownerDamageable = _ownerDamageable;
    }

    /// <summary>
    /// Hook for subclasses to override; the base version only logs.
    /// </summary>
    public virtual void OnShipControlsSet()
    {
        Debug.Log("base method");
    }

    public void OnShot()
    {
        // A null or empty clip array plays nothing; Random.Range with int bounds can pick any
        // index.
        if (gunSound != null && gunSound.Length > 0)
        {
            MusicHandler.currentHandler.PlayAudio(gunSound[Random.Range(0, gunSound.Length)], 0.9f, 1, gunVolume);
        }
    }

    public void OnReload()
    {
        if (reloadSound != null && reloadSound.Length > 0)
        {
            MusicHandler.currentHandler.PlayAudio(reloadSound[Random.Range(0, reloadSound.Length)], 0.9f, 1, reloadVolume);
        }
    }

    /// <summary>
    /// Starts at 1, applies at most one pickup factor chosen by ownerType, then multiplies in the
    /// value of every SHOOTING_SPEED_CHANGE effect. For example, a GENTLEMAN_SNAKE with its pickup
    /// and one such buff of 0.5 gets 0.7 × 0.5 = 0.35. HUMAN_VETERAN and UNKILLABLE_GIRL get only
    /// the buff factors.
    /// </summary>
    public float GetReloadModifier()
    {
        float m = 1.0f;

        switch (ownerType)
        {
            case AllyDescriptor.AType.PLAYER:
                if (session.HasPickup(playerNum, PickupDescriptor.PICKUP_TYPE.RELOAD_TIME_PLAYER))
                {
                    m *= 0.85f;
                }
                break;
            case AllyDescriptor.AType.GENTLEMAN_SNAKE:
                if (session.HasPickup(playerNum, PickupDescriptor.PICKUP_TYPE.RELOAD_TIME_SNAKE))
                {
                    m *= 0.7f;
                }
                break;
            case AllyDescriptor.AType.ALLIGATOR_PRIEST:
                if (session.HasPickup(playerNum, PickupDescriptor.PICKUP_TYPE.RELOAD_TIME_PRIEST))
                {
                    m *= 0.75f;
                }
                break;
            case AllyDescriptor.AType.OXELG_SAMURAI:
                if (session.HasPickup(playerNum, PickupDescriptor.PICKUP_TYPE.OXELG_RELOAD_SPEED))
                {
                    m *= 0.6f;
                }
                break;
            case AllyDescriptor.AType.OWL_BRUTE:
                if (session.HasPickup(playerNum, PickupDescriptor.PICKUP_TYPE.OWL_RELOAD_TIME))
                {
                    m *= 0.75f;
                }
                break;
            default: break;
        }
        for (int i = 0; i < ownerDamageable.activeEffects.Count; i++)
        {
            if (ownerDamageable.activeEffects[i].buffType == BuffDebuff.TYPE.SHOOTING_SPEED_CHANGE)
            {
                m *= (float)(ownerDamageable.activeEffects[i].buffValues[BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY]);
            }
        }
        return m;
    }
}
