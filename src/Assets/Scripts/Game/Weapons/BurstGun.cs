/*
 * Ship weapon that adds GunFire to the ship controls' firing callbacks when enabled and removes it
 * when disabled. A fire while reloaded starts the shot routine, can shake the camera and briefly
 * changes the owner's move speed. FixedUpdate counts the reload down and calls OnReload once it
 * crosses zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class BurstGun : WeaponRegistrator
{
    /// <summary>
    /// Passed as BUFF_SPEED_KEY in the move-speed buff applied on each shot.
    /// </summary>
    public float moveSpeedPercentageChange;
    public float modifierDuration = 0.25f;
    public float screenShake;

    public float RELOAD_TIME = 0.25f;
    private float lastShot;

    public bool canShoot = true;

    void Start()
    {

    }

    void Update()
    {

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
        // Registering again on each enable pairs with OnDisable removing the same callback.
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

    public void GunFire()
    {
        // The reload is RELOAD_TIME times the reload modifier, e.g. 0.25 s at modifier 1. Each
        // shot replaces any current move-speed buff with one lasting modifierDuration.
        if (canShoot && lastShot <= 0)
        {
            //reload
            lastShot = RELOAD_TIME * GetReloadModifier();
            //run shot
            shotControl.StartShotRoutine();
            OnShot();
            //screen shake
            if(screenShake > 0.5f)
            {
                // The shake only happens when screenShake is above 0.5, and it lasts 0.2 s.
                EffectDirector.activeDirector.camera.Shake(screenShake, 0.2f, false);
            }
            //slow the ship down
            ownerDamageable.AddReplaceBuff(BuffDebuff.TYPE.MOVESPEED_CHANGE,
            new BuffDebuff(BuffDebuff.TYPE.MOVESPEED_CHANGE, string.Empty, modifierDuration, new Dictionary<BuffDebuff.VALUE_TYPE, object>{
                { BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY, moveSpeedPercentageChange }
            }));
        }
    }
}
