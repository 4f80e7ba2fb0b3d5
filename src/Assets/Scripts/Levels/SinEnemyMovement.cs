/*
 * Moves a pooled enemy at a fixed horizontal speed with a sine vertical sway until it passes a
 * halt x, then holds it there and starts its shooting. Init resets this state each time the object
 * is reused and hooks HandleDeath into the Damageable. The object returns to the pool on death, on
 * passing a far bound, or on going invisible after being seen while alive.
 */
using UnityEngine;

public class SinEnemyMovement : MonoBehaviour
{
    private float amplitudeY;
    private float lifeTime;
    private float haltPos;
    private bool halted;
    private bool checkOutOfScreen;
    private float speedX;
    private UbhShotCtrl shotCtrl;

    private Damageable unitHandler;

    public void Init(float _speedX, float _amplitudeY, float _haltPos, bool _checkOffScreen, float initialTime = 0)
    {
        checkOutOfScreen = _checkOffScreen;
        halted = false;
        amplitudeY = _amplitudeY;
        lifeTime = initialTime;
        speedX = _speedX;
        haltPos = _haltPos;
        // Shooter lookup and the start/stop choice run only while shotCtrl is unset. A halt
        // position below -350 starts shooting at once; otherwise shooting waits for the halt.
        if (shotCtrl == null)
        {
            shotCtrl = GetComponent<UbhShotCtrl>();
            if (shotCtrl != null)
            {
                if (_haltPos < -350)
                {
                    shotCtrl.StartShotRoutine();
                }
                else
                {
                    shotCtrl.StopShotRoutine();
                }
            }
        }

        if (unitHandler == null)
        {
            unitHandler = GetComponent<Damageable>();
        }

        if (unitHandler != null)
        {
            unitHandler.Init();
            unitHandler.deathCallbacks.Add(HandleDeath);
        }

        wasVisible = false;
    }

    void Start()
    {
    }

    void Update()
    {
    }
    bool wasVisible;
    void OnBecameVisible()
    {
        wasVisible = true;
    }

    void OnBecameInvisible()
    {
        if (checkOutOfScreen && wasVisible && unitHandler != null && !unitHandler.isDead)
        {
            IxnenexPoolManager.Return(gameObject);
        }
    }
    void FixedUpdate()
    {
        if (!halted)
        {

            // The sine term is a vertical velocity, so y sways by amplitudeY / 5 with a period of
            // 2π / 5 ≈ 1.26 s. initialTime shifts the phase.
            transform.position += new Vector3(speedX * Time.fixedDeltaTime, Mathf.Sin(lifeTime * 5) * amplitudeY * Time.fixedDeltaTime);
            // The halt only triggers when x falls below haltPos, so the object must move toward
            // smaller x to stop.
            if (transform.position.x < haltPos)
            {

                halted = true;
                if (shotCtrl != null)
                {
                    shotCtrl.StartShotRoutine();
                }
            }

        }

        if (checkOutOfScreen)
        {
            if (transform.position.y < -510 || transform.position.y > 510 || transform.position.x < -1050 || transform.position.x > 1050)
            {
                IxnenexPoolManager.Return(gameObject);
            }
        }
        lifeTime += Time.fixedDeltaTime;
    }

    public void HandleDeath(GameObject deadObject)
    {
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(gameObject);
    }
}
