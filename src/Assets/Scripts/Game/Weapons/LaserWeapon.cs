/*
 * Ship weapon that keeps a LaserRay on while GunFire calls arrive. Each GunFire sets firing, and
 * Update turns the ray on if it is off. If no GunFire came since the previous Update, Update turns
 * the ray off instantly, and then it clears the flag. Registration on the ship controls follows
 * enable and disable.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserWeapon : WeaponRegistrator
{
    public LaserRay laserRay;
    public float moveSpeedPercentageChange;
    public float modifierDuration = 0.5f;

    public float RELOAD_TIME = 0.25f;
    private float lastShot;

    public bool canShoot = true;

    private bool firing;

    void Start()
    {

    }

    void Update()
    {
        if (firing)
        {
            if (!laserRay.turnedOn)
            {
                laserRay.TurnOn();
            }
        }
        else
        {
            if (laserRay.turnedOn)
            {
                laserRay.TurnOff(true);
            }
        }
        // Clearing here means a GunFire must land between consecutive Updates to keep the beam on.
        firing = false;
    }

    private void FixedUpdate()
    {
        if (lastShot > 0)
        {
            lastShot -= Time.deltaTime;
            if (lastShot <= 0)
            {
                OnReload();
            }
        }
    }

    public void OnEnable()
    {
        base.OnEnable();
        OnShipControlsSet();
    }

    public void OnDisable()
    {
        if (activeShipControls != null)
        {
            activeShipControls.RemoveFiringWeapon(GunFire);
        }
    }

    public override void OnShipControlsSet()
    {
        if (activeShipControls != null)
        {
            activeShipControls.AddFiringWeapon(GunFire);
        }
    }

    /// <summary>
    /// Each accepted call also replaces the owner's move-speed buff with one lasting
    /// modifierDuration, 0.5 s by default.
    /// </summary>
    public void GunFire()
    {
        if (canShoot && lastShot <= 0)
        {
            OnShot();
            firing = true;
            //slow the ship down
            ownerDamageable.AddReplaceBuff(BuffDebuff.TYPE.MOVESPEED_CHANGE,
            new BuffDebuff(BuffDebuff.TYPE.MOVESPEED_CHANGE, string.Empty, modifierDuration, new Dictionary<BuffDebuff.VALUE_TYPE, object>{
                { BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY, moveSpeedPercentageChange }
            }));
        }
    }
}
