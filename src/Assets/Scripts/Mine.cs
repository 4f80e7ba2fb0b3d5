/*
 * A spinning mine that homes in on its target at a fixed speed. When it is destroyed, or when it
 * touches anything with a Damageable, it spawns an explosion and returns itself to the pool.
 */
using UnityEngine;

public class Mine : MonoBehaviour
{
    public Transform target;

    public float speed;

    private Damageable damageable;

    public void Init(Transform _target, float _speed)
    {
        target = _target;
        speed = _speed;
        // The Damageable is looked up only the first time and kept across pool reuse.
        if (damageable == null)
        {
            damageable = GetComponent<Damageable>();
        }
        damageable.Init();
        damageable.deathCallbacks.Add(HandleDeath);
    }

    public void FixedUpdate()
    {
        if (target != null)
        {
            // MoveTowards caps each step at the remaining distance, so the mine stops on the
            // target instead of overshooting. At speed 60 and a 0.02 s fixed step it moves 1.2
            // units per step.
            transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.fixedDeltaTime);
        }
        transform.Rotate(0f, 0f, 120f * Time.fixedDeltaTime);
    }

    public void HandleDeath(GameObject deadObject)
    {
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(gameObject);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<Damageable>() != null)
        {
            EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
            IxnenexPoolManager.Return(gameObject);
        }
    }
}
