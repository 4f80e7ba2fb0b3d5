/*
 * Pooled medal that adds to the score, decrements a partsToUnlockShip counter and disappears after
 * twenty seconds, growing in over its first second and shrinking over its twentieth. Init sets the
 * sprite and score from medalType. OnEnable resets only scale and lifeTime, so a reused medal
 * keeps the last Init's type and score until Init runs again.
 */
using UnityEngine;

public class MedalPickup : MonoBehaviour {

	public AudioClip[] pickupSounds;
	private float lifeTime;
	public Sprite[] medalSprites;
	public int medalType;
	public ulong scoreValue = 10;

	void Start () {

	}

	public void Init(int _medalType)
	{
		medalType = _medalType;
		GetComponent<SpriteRenderer> ().sprite = medalSprites [medalType];

		// The score scales with the type: medalType 0 gives 150, and medalType 2 gives 3 × 150 =
		// 450.
		scoreValue = 150 * (ulong)(medalType + 1);
	}
	
	// Update is called once per frame
	void Update () {

		lifeTime += Time.deltaTime;
		if (lifeTime > 20)
		{
			IxnenexPoolManager.Return(gameObject);
			return;
		}else if (lifeTime > 19)
		{
			transform.localScale = Vector3.Lerp (Vector3.one, Vector3.zero, lifeTime - 19.0f);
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

		// Slot 3 + medalType is decremented only while it is above zero, so repeat pickups stop at
		// zero.
		if (Session.getInstance().partsToUnlockShip[3 + medalType] > 0)
		{
			Session.getInstance ().partsToUnlockShip [3 + medalType]--;
		}

		Debug.Log ("Picked uo medal " + medalType + " PTS:" + Session.getInstance().partsToUnlockShip[3 + medalType]);

		IxnenexPoolManager.Create (EffectDirector.activeDirector.pickupEffectPrefab, transform.position, Quaternion.identity);
		IxnenexPoolManager.Return (gameObject);
	}
}
