/*
 * A pooled boss enemy that grows in from zero scale, then sways sideways around a fixed anchor,
 * and on death plays a shrinking explosion sequence before going back to the pool. OnEnable resets
 * the Damageable and then registers HandleDeath. Update waits 1.5 seconds before it fixes the
 * anchor and starts the sway. Death hands control to the BigUnitDeathProcess coroutine, which
 * returns the object to the pool when it finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class BossGuardship : MonoBehaviour {
    private Damageable damageable;

    private float lifeTime = 0;
    bool enhanced = false;
    Vector3 targetPos;

    private void OnEnable()
    {
        // The component is cached on the first enable. Init runs on every enable because the
        // object is reused from a pool. Init clears deathCallbacks, so HandleDeath has to be added
        // after it.
        if (damageable == null)
            damageable = GetComponent<Damageable>();
        damageable.Init();
        damageable.deathCallbacks.Add(this.HandleDeath);
        transform.localScale = Vector3.zero;
        lifeTime = 0;
		enhanced = false;
         StartCoroutine(UIUtil.Rescale(gameObject, Vector3.one, 1));
    }

    // Use this for initialization
    void Start () {
		
	}

    public void HandleDeath(GameObject deadObject)
    {
        StartCoroutine(BigUnitDeathProcess());
    }
    
    // Update is called once per frame
    void Update () {
        lifeTime += Time.deltaTime;
		if (enhanced) {
            // The sway has an amplitude of 300 units and a period of 8π seconds. Its direction is
            // mirrored by the sign of y, so at lifeTime 2π an object above y=0 sits 300 units left
            // of the anchor and one below sits 300 units right.
            transform.position = targetPos + new Vector3(-300 *
                                                         Mathf.Sin(lifeTime / 4) * (transform.position.y > 0 ? 1 : -1), 0);
		} else {
			// The position at 1.5 seconds becomes the anchor. lifeTime resets so that Sin starts
			// at 0, which means the sway begins without a jump.
			if (lifeTime > 1.5f) {
				targetPos = transform.position;
				enhanced = true;
				lifeTime = 0;
			}
		}
	}

    public IEnumerator BigUnitDeathProcess()
    {
        float t = 0;
        float duration = 1;
        float lastExpl = 0;

        while (t < duration)
        {
            t += Time.deltaTime;
            lastExpl -= Time.deltaTime;

            // The body shrinks linearly from scale 1 to 0.7 over the one-second duration.
            float lScale = 1 - ((t / duration) * 0.3f);
            transform.localScale = new Vector3(lScale, lScale);

            // lastExpl starts at 0, so the first explosion spawns on the first frame and later
            // ones about every 0.25 seconds. Each explosion shrinks from size 0.4 toward 0.2 as t
            // approaches duration.
            if (lastExpl < 0.01f)
            {
                lastExpl = 0.25f;
                GameObject effect = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, 
                    new Vector3(transform.position.x + UnityEngine.Random.Range(-12, 12), transform.position.y + UnityEngine.Random.Range(-12, 12), transform.position.z), UIUtil.RandomAngle());
                lScale = t / duration;
                effect.transform.localScale = new Vector3(0.4f - (0.2f * lScale), 0.4f - (0.2f * lScale));
            }

            yield return null;
        }

        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab,
            transform.position, UIUtil.RandomAngle());
        EffectDirector.activeDirector.camera.Shake(8, 1, true);
        IxnenexPoolManager.Return(this.gameObject);
    }
}
