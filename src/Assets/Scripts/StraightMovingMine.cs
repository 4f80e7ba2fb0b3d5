/*
 * A pooled mine that drifts left at a fixed 40 units per second and returns itself to the pool
 * once past x = -350. On death it spawns an explosion at its position before returning.
 */
using UnityEngine;

public class StraightMovingMine : MonoBehaviour
{
    private Damageable damageable;

    void OnEnable()
    {
        if (damageable == null)
        {
            damageable = GetComponent<Damageable>();
        }

        //reset HP
        damageable.Init();
        damageable.deathCallbacks.Add(new Damageable.OnDeath(OnDeath));
    }

    void Start ()
    {
		
	}
		
	void Update ()
    {
        // Scaled by frame time, so at 60 fps each frame moves it about 0.67 units.
        transform.position += new Vector3(-40f * Time.deltaTime, 0, 0);
        if (transform.position.x < -350)
        {
            IxnenexPoolManager.Return(gameObject);
        }
    }

    private void OnDeath(GameObject obj)
    {
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(gameObject);
    }
}
