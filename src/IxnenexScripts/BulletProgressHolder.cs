/*
 * Counts bullet hits per ally toward a special ability. Each Add...Hit call passes its own
 * counter, limit and callback to IncreaseCheckHitProgress, which raises the counter and, once the
 * limit is reached, resets it and invokes the callback.
 */
using UnityEngine;

public class BulletProgressHolder
{
    public int priestBulletProgress;
    public int snakeBulletProgress;
    public int veteranBulletProgress;
    public int owlBulletProgress;
    public int xelgBulletProgress;
    public int girlBulletProgress;

    public delegate void SpecialCharged();

    /// <summary>
    /// These are the hits needed per charge; because OWL_HIT_LIMIT is 1, every owl hit fires
    /// owlSpecialCharged.
    /// </summary>
    public const int PRIEST_HIT_LIMIT = 15;
    public const int SNAKE_HIT_LIMIT = 15;
    public const int VETERAN_HIT_LIMIT = 10;
    public const int XELG_HIT_LIMIT = 20;
    public const int OWL_HIT_LIMIT = 1;
    public const int GIRL_HIT_LIMIT = 15;

    /// <summary>
    /// These stay null until assigned elsewhere; when a callback is null, the counter still resets
    /// at the limit.
    /// </summary>
    public SpecialCharged priestSpecialCharged;
    public SpecialCharged snakeSpecialCharged;
    public SpecialCharged veteranSpecialCharged;
    public SpecialCharged girlSpecialCharged;
    public SpecialCharged owlSpecialCharged;
    public SpecialCharged xelgSpecialCharged;

    public BulletProgressHolder()
    {
        priestBulletProgress = 0;
        snakeBulletProgress = 0;
        veteranBulletProgress = 0;
        owlBulletProgress = 0;
        xelgBulletProgress = 0;
        girlBulletProgress = 0;
    }

    public void AddPriestHit()
    {
        IncreaseCheckHitProgress(ref priestBulletProgress,PRIEST_HIT_LIMIT, priestSpecialCharged);
    }

    public void AddSnakeHit()
    {
        IncreaseCheckHitProgress(ref snakeBulletProgress, SNAKE_HIT_LIMIT, snakeSpecialCharged);
    }

    public void AddVeteranHit()
    {
        IncreaseCheckHitProgress(ref veteranBulletProgress, VETERAN_HIT_LIMIT, veteranSpecialCharged);
    }

    public void AddXelgHit()
    {
        IncreaseCheckHitProgress(ref xelgBulletProgress, XELG_HIT_LIMIT, xelgSpecialCharged);
    }

    public void AddGirlHit()
    {
        IncreaseCheckHitProgress(ref girlBulletProgress, GIRL_HIT_LIMIT, girlSpecialCharged);
    }

    public void AddOwlHit()
    {
        IncreaseCheckHitProgress(ref owlBulletProgress, OWL_HIT_LIMIT, owlSpecialCharged);
    }

    /// <summary>
    /// The counter is passed by ref, so the field itself changes. With VETERAN_HIT_LIMIT at 10, the
    /// tenth call raises it from 9 to 10, sets it back to 0 and then calls veteranSpecialCharged,
    /// so the callback already sees zero progress.
    /// </summary>
    public void IncreaseCheckHitProgress(ref int amount, int LIMIT, SpecialCharged abilityChargedCallback)
    {
        amount++;

        if (amount >= LIMIT)
        {
            amount = 0;
            if (abilityChargedCallback != null)
            {
                abilityChargedCallback();
            }
        }
    }
}
