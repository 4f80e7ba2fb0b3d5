using UnityEngine;

public class SixthShipShield : MonoBehaviour
{
    public ShipControls parentShip;
	// Use this for initialization
	void Start ()
    {
		 
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    /// <summary>
    /// Any DamagingBullet touching the shield heals everyone by half its damage. Example: 4 damage
    /// heals 2.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        DamagingBullet b = collision.GetComponent<DamagingBullet>();

        if (b != null)
        {
            MasterLevelManager.activeManager.HealAll(b.getDamage() / 2);
        }
    }
}
