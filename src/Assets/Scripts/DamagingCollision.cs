/*
 * Damages any Damageable whose trigger this object enters, except one tagged missile, spawns an
 * explosion there and, by default, returns this object to the pool.
 */
using UnityEngine;

public class DamagingCollision : MonoBehaviour
{
	public float damage = 1f;
	public bool returnOnCollision = true;

	public void OnTriggerEnter2D(Collider2D collision)
	{
		Damageable component = collision.GetComponent<Damageable>();
		if (component != null && collision.tag != "missile")
		{
			Debug.Log("COLLISION TAG:" + collision.tag + " name:" + collision.gameObject.name);
			component.TakeDamage(damage, true);
			EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());
			if (returnOnCollision)
			{
				IxnenexPoolManager.Return(gameObject);
			}
		}
	}
}
