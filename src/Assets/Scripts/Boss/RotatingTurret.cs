/*
 * Drives a drifting, spinning platform that carries child turrets and is reused through the pool.
 * OnEnable re-initialises the children and platform health each time the object is activated. It
 * returns to the pool when its platform dies or when it drifts past x = -370, and any turret still
 * alive is finished off first.
 */
using UnityEngine;

public class RotatingTurret : MonoBehaviour {

    public Damageable[] children;
    public Damageable platformHandler;

    private void OnEnable () {
        Init();
    }
	
	void Start () {
		
	}

    void Update () {
        // Drifts left at 30 units per second while spinning 35° per second.
        transform.position -= new Vector3(30f * Time.deltaTime, 0f);
        transform.Rotate(0f, 0f, Time.deltaTime * 35f);
        if(transform.position.x < -370f) {
            for(int i = 0; i < children.Length; i++) {
                if(children[i].gameObject.activeInHierarchy && !children[i].isDead) {
                    // Deals each live child damage equal to its remaining hp.
                    children[i].TakeDamage(children[i].getHp(), true, true);
                }
            }
            IxnenexPoolManager.Return(gameObject);
        }
    }

    void OnTurretDeath(GameObject deadObject) {
        deadObject.SetActive(false);
        GameObject aux = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, deadObject.transform.position, UIUtil.RandomAngle());
        // Child explosions get a random scale between 0.45 and 0.55.
        float explosionSize = Random.Range(0.45f, 0.55f);
        aux.transform.localScale = new Vector3(explosionSize, explosionSize);
    }

    void Init () {
        for(int i = 0; i < children.Length; i++) {
            children[i].gameObject.SetActive(true);
            children[i].Init();
            children[i].deathCallbacks.Add(OnTurretDeath);
        }
        platformHandler.Init();
        platformHandler.deathCallbacks.Add(OnPlatformDeath);
    }

    public void OnPlatformDeath(GameObject deadObject) {
        EffectDirector.activeDirector.camera.Shake(5f, 0.5f, true);
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, transform.position, UIUtil.RandomAngle());
        for(int i = 0; i < children.Length; i++) {
            if(children[i].gameObject.activeInHierarchy && !children[i].isDead) {
                children[i].TakeDamage(children[i].getHp(), true, true);
            }
        }
        IxnenexPoolManager.Return(gameObject);
    }
}
