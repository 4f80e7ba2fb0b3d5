/*
 * Pooled coin that grows to full size over its first second and, if finite, shrinks during its
 * tenth second and returns to the pool after ten. Touching any trigger collider adds scoreValue to
 * the score, plays a random pickup sound, spawns the pickup effect and returns the coin. If the
 * toucher has a Damageable whose player has COINSMITH selected, it also calls HealAll(0.1).
 */
using UnityEngine;

public class CoinPickup : MonoBehaviour {

	public AudioClip[] pickupSounds;
	private float lifeTime;
	public ulong scoreValue = 10;
	public bool finite = true;

	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		lifeTime += Time.deltaTime;

		if (finite)
		{
			if (lifeTime > 10)
			{
				IxnenexPoolManager.Return(gameObject);
				return;
			}else if (lifeTime > 9)
			{
				// At lifeTime 9.5 this gives a scale of 0.5.
				transform.localScale = Vector3.Lerp (Vector3.one, Vector3.zero, lifeTime - 9.0f);
			}
		}

		if (lifeTime < 1)
		{
			transform.localScale = Vector3.Lerp (Vector3.zero, Vector3.one, lifeTime);
		}
	}

	void OnEnable()
	{
		transform.localScale = Vector3.zero;
		lifeTime = 0;
	}

	void OnTriggerEnter2D(Collider2D collider)
	{
		MusicHandler.currentHandler.PlayRandomizedAudio (pickupSounds, 0.9f, 1.0f, 1.0f);
		MasterLevelManager.activeManager.IncreaseScore (scoreValue);

		IxnenexPoolManager.Create (EffectDirector.activeDirector.pickupEffectPrefab, transform.position, Quaternion.identity);
		IxnenexPoolManager.Return (gameObject);

		Damageable  dmg = collider.GetComponent<Damageable> ();
		if (dmg != null){
			if (dmg.playerNum > -1){
				if (MasterLevelManager.activeManager.session.players [dmg.playerNum].selectedPickups.Contains (PickupDescriptor.PICKUP_TYPE.COINSMITH)){
					MasterLevelManager.activeManager.HealAll (0.1f);
				}
			}
		}
	}
}
