/*
 * Moves a pooled enemy along a direction in its own local space while spinning it at a fixed rate.
 * It returns to the pool on death, on passing a far bound, or on going off camera after a short
 * visible grace. Init must run each time the object is reused: it re-enables the collider, resets
 * the scale of big units and hooks HandleDeath into the Damageable. Big units die through a
 * one-second shrinking explosion instead of a single burst.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StraightEnemyMovement : MonoBehaviour
{

    private float speed = 200;
    private float turnPerSecond;
    [HideInInspector] public Damageable unitHandler;
    private Collider2D c2d;
    private Vector3 direction;
    private float lifeTime;
    private float dx;
    private float dy;
    private bool checkOutOfScreen;
    /// <summary>
    /// -1 means never seen. Becoming visible sets it to -0.5 and FixedUpdate counts it up, so
    /// leaving view returns the object only after more than 0.5 s since it last appeared.
    /// </summary>
    private float wasVisible = -1;


    void Start()
    {

    }

    public void Init(float _dx, float _dy, float _speed, float _turnPerSecond, bool _checkOutOfScreen = true)
    {
        lifeTime = 0;
        checkOutOfScreen = _checkOutOfScreen;
        direction = new Vector3(_dx, _dy);
        if (c2d == null)
        {
            c2d = GetComponent<Collider2D>();
        }
        // BigUnitDeathProcess turns the collider off, so a reused object needs it back on.
        c2d.enabled = true;
        dx = _dx;
        dy = _dy;
        speed = _speed;
        turnPerSecond = _turnPerSecond;
        if (unitHandler == null)
        {
            unitHandler = GetComponent<Damageable>();
        }
        unitHandler.Init();
        unitHandler.deathCallbacks.Add(HandleDeath);
        wasVisible = -1;
        if (unitHandler != null && unitHandler.bigUnit)
        {
            // Undoes the shrink left by a previous big-unit death.
            this.transform.localScale = Vector3.one;
        }
    }

    void OnBecameInvisible()
    {
        if (wasVisible > 0 && unitHandler != null && !unitHandler.isDead)
        {
            IxnenexPoolManager.Return(gameObject);
        }
    }

    void OnBecameVisible()
    {
        wasVisible = -0.5f;
    }

    void FixedUpdate()
    {
        if (wasVisible > -0.9f)
        {
            wasVisible += Time.fixedDeltaTime;
        }
        lifeTime += Time.fixedDeltaTime;
        // Rotate runs before Translate, and Translate moves in local space, so a nonzero
        // turnPerSecond bends the path into a circle. direction is not normalised: at speed 200,
        // (-1, 0) moves 200 units/s and (-2, 0) moves 400.
        transform.Rotate(new Vector3(0, 0, turnPerSecond * Time.fixedDeltaTime));
        transform.Translate(direction * speed * Time.fixedDeltaTime);
        if (checkOutOfScreen)
        {
            if (transform.position.y < -510 || transform.position.y > 510 || transform.position.x < -1050 || transform.position.x > 1050)
            {
                IxnenexPoolManager.Return(gameObject);
            }
        }
    }

    public void HandleDeath(GameObject deadObject)
    {
        if (unitHandler.bigUnit)
        {
            StartCoroutine(BigUnitDeathProcess());
        }
        else
        {
            EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
            IxnenexPoolManager.Return(gameObject);
        }
    }

    /// <summary>
    /// Disables the collider, then shrinks the unit from scale 1 to 0.7 over 1 s with an explosion
    /// every 0.25 s, sized from 0.4 down to 0.2. It ends with a final explosion and camera shake
    /// before returning the object to the pool.
    /// </summary>
    public IEnumerator BigUnitDeathProcess()
    {
        c2d.enabled = false;
        float t = 0;
        float lastExpl = 0;
        while (t < 1)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;
            float lScale = 1 - (t / 1) * 0.3f;
            transform.localScale = new Vector3(lScale, lScale);

            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                GameObject eff = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector3(transform.position.x + Random.Range(-12, 12), transform.position.y + Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                lScale = t / 1;
                eff.transform.localScale = new Vector3(0.4f - 0.2f * lScale, 0.4f - 0.2f * lScale);
            }

            yield return null;
        }

        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        EffectDirector.activeDirector.camera.Shake(8, 1, true);
        IxnenexPoolManager.Return(gameObject);
    }
}
