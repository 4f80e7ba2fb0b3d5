/*
 * A pooled enemy that flies along its local up axis until it crosses a target x, then stops and
 * turns toward one of the given targets for one second, then accelerates straight ahead. Init must
 * be called on each spawn; it picks the target, resets the state machine and hooks death handling.
 * FixedUpdate runs the three states and returns the object to the pool once it leaves fixed world
 * bounds. It is also returned when it leaves view after having been on screen long enough, or when
 * it dies.
 */
using UnityEngine;

public class TargetingEnemy : MonoBehaviour
{
    public float turnPerSecond;
    private float speed;

    [HideInInspector]
    public Damageable unitHandler;

    public GameObject exhaust;
    GameObject activeTarget;


    Vector3 direction;

    private float lifeTime;
    private float targetx;

    /// <summary>
    /// Visibility timer: -1 means never seen and stays frozen, because FixedUpdate only advances
    /// values above -0.9. OnBecameVisible sets it to -0.5, so it passes 0 after half a second on
    /// screen, and only then does leaving view return the object to the pool.
    /// </summary>
    private float wasVisible = -1;

    private bool checkOutOfScreen;

    private enum State
    {
        TAKING_POSITION,
        TURNING,
        FIRING_AWAY
    }

    private float dx;
    private State currentState;

    public void Start()
    {
        
    }

    public void Init(float _dx, float targetPositionX, float _speed, GameObject[] _targets, bool _checkOutOfScreen = true)
    {
        dx = _dx;

        int selectedEnemyTarget = Random.Range(0, _targets.Length);

        // If the random pick is inactive and there is an alternative, it swaps to index 1 or 0.
        // For example, with three targets and index 2 inactive, it uses index 0.
        if (_targets[selectedEnemyTarget].activeInHierarchy == false && _targets.Length > 1)
        {
            if (selectedEnemyTarget == 0)
                selectedEnemyTarget = 1;
            else
                selectedEnemyTarget = 0;
        }

        activeTarget = _targets[selectedEnemyTarget];

        exhaust.transform.localScale = Vector3.one;

        lifeTime = 0;
        checkOutOfScreen = _checkOutOfScreen;
        // Local up, since Translate moves in the object's own space by default.
        direction = new Vector3(0, 1);
        speed = _speed;
        targetx = targetPositionX;
        currentState = State.TAKING_POSITION;

        if (unitHandler == null)
        {
            unitHandler = GetComponent<Damageable>();
        }

        unitHandler.Init();
        unitHandler.deathCallbacks.Add(new Damageable.OnDeath(HandleDeath));

        wasVisible = -1;
    }

    void OnBecameInvisible()
    {
        if(wasVisible > 0 && unitHandler.isDead == false)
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
        if(wasVisible > -0.9)
            wasVisible += Time.fixedDeltaTime;

        if (currentState == State.TAKING_POSITION)
        {
            transform.Translate(direction * speed * Time.fixedDeltaTime);

            // The sign of dx tells which side targetx is approached from, so a crossing is
            // detected moving right (>=) or left (<=).
            if (dx > 0)
            { 
                if (transform.position.x >= targetx)
                {
                    StartCoroutine(UIUtil.Rescale(exhaust, Vector3.zero, 0.2f));
                    currentState = State.TURNING;
                }
            }
            else if(dx < 0)
            {
                if(transform.position.x <= targetx)
                {
                    StartCoroutine(UIUtil.Rescale(exhaust, Vector3.zero, 0.2f));
                    currentState = State.TURNING;
                }
            }
        }
        else if(currentState == State.TURNING)
        {
            lifeTime += Time.fixedDeltaTime;

            //calc target angle
            Vector3 diff = activeTarget.transform.position - transform.position;
            // Atan2 gives the angle from the +x axis; 90 is subtracted because the sprite faces
            // local up. A target straight to the right gives 0 - 90 = -90.
            float targetAngle = Mathf.Atan2(diff.y, diff.x) * 180f / Mathf.PI - 90f;

            Quaternion targetRotation = Quaternion.AngleAxis(targetAngle, Vector3.forward);

            // Inside FixedUpdate, Time.deltaTime returns the fixed step. With turnPerSecond = 180
            // and a 0.02 s step, each step covers about 6% of the remaining angle.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * (turnPerSecond * Mathf.PI / 180));

            // After one second of turning, the exhaust grows back and speed restarts from 0,
            // gaining 750 units/s every second.
            if (lifeTime > 1)
            {
                StartCoroutine(UIUtil.Rescale(exhaust, Vector3.one, 0.2f));
                lifeTime = 0;
                currentState = State.FIRING_AWAY;
                speed = 0;
            }
        }
        else if(currentState == State.FIRING_AWAY)
        {
            speed += 750 * Time.fixedDeltaTime;


            transform.Translate(0, speed * Time.fixedDeltaTime, 0f);
        }

        if(checkOutOfScreen == true)
        {
            // The same world bounds are used by WaypointFollower. They apply in every state when
            // checking is enabled.
            if(transform.position.y < -510 || transform.position.y > 510 || transform.position.x < -1050 || transform.position.x > 1050)
            {
                IxnenexPoolManager.Return(gameObject);
            }
        }
    }


    public void HandleDeath(GameObject deadObject)
    {
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(gameObject);
    }
}
