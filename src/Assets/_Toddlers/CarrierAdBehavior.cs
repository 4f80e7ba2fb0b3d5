/*
 * A small enemy that holds still for half a second, then spins at 180° per second while circling
 * its resting point. When it dies, it spawns an explosion and returns to the pool.
 */
using UnityEngine;

public class CarrierAdBehavior : MonoBehaviour {

    private Damageable damageable;

    private float lifeTime = 0;
    private Vector3 originalpos;

    private void OnEnable()
    {
        if (damageable == null)
            damageable = GetComponent<Damageable>();
        damageable.Init();
        damageable.deathCallbacks.Add(this.HandleDeath);
        lifeTime = 0;
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        lifeTime += Time.deltaTime;
        // During the first 0.5 seconds the anchor is updated every frame. After that the ship
        // circles the anchor with radius 4, one lap every π seconds.
        if (lifeTime > 0.5f)
        {
            transform.Rotate(0, 0, 180 * Time.deltaTime);
            transform.position = originalpos + new Vector3(4 * Mathf.Sin(lifeTime * 2), 4 * Mathf.Cos(lifeTime * 2));
        }
        else
            originalpos = transform.position;
    }

    public void HandleDeath(GameObject deadObject)
    {
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
        IxnenexPoolManager.Return(this.gameObject);
    }
}
