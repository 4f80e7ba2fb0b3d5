/*
 * A crate drifts in the direction its surviving engines push it and is blown up once none remain.
 * Enabling it re-arms all four engine Damageables and registers OnEngineDeath on each. Every
 * engine death hides that engine, spawns an explosion at it and recomputes the direction. Update
 * moves the crate and returns it to the pool once it leaves the ±1050 by ±510 area.
 */
using Rewired;
using UnityEngine;

public class FlyingCrate : MonoBehaviour
{
    public Damageable topEngine;

    public Damageable bottomEngine;

    public Damageable leftEngine;

    public Damageable rightEngine;

    private Vector3 directionVector;

    private float speed;

    void Init(float _speed)
    {
        speed = _speed;
        ActivateEngine(topEngine);
        ActivateEngine(bottomEngine);
        ActivateEngine(leftEngine);
        ActivateEngine(rightEngine);

        RecalcMomentum();
    }

    void ActivateEngine(Damageable activeObj)
    {
        if (activeObj != null)
        {
            activeObj.gameObject.SetActive(true);
            activeObj.Init();
            activeObj.deathCallbacks.Add(OnEngineDeath);
        }
    }


    void OnEnable()
    {
        Init(150f);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Translate moves in local space, at 50 units per second for each unit of directionVector.
        transform.Translate(directionVector * 50f * Time.deltaTime);
        if (transform.position.y < -510f || transform.position.y > 510f || transform.position.x < -1050f || transform.position.x > 1050f)
        {
            IxnenexPoolManager.Return(gameObject);
        }
    }

    void OnEngineDeath(GameObject engine)
    {
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, engine.transform.position, Quaternion.identity);
        engine.SetActive(false);
        RecalcMomentum();
    }

    bool isEngineAlive(Damageable engine)
    {
        return engine != null && !engine.isDead;
    }

    void RecalcMomentum()
    {
        // Right and top push toward negative x and y, left and bottom toward positive, so opposite
        // engines cancel: with only top and left alive the vector is (1, -1), and with all four
        // alive it is (0, 0).
        directionVector = new Vector3((isEngineAlive(rightEngine) ? -1 : 0) + (isEngineAlive(leftEngine) ? 1 : 0), (isEngineAlive(topEngine) ? -1 : 0) + (isEngineAlive(bottomEngine) ? 1 : 0));
        if (!isEngineAlive(rightEngine) && !isEngineAlive(leftEngine) && !isEngineAlive(topEngine) && !isEngineAlive(bottomEngine))
        {
            EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
            IxnenexPoolManager.Return(gameObject);
        }
    }
}
