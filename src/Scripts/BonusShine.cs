/*
 * Plays open or close by enabling one BasicAnimation and disabling the other; each enable starts
 * closed.
 */
using UnityEngine;

public class BonusShine : MonoBehaviour {

	public BasicAnimation openAnimation;
	public BasicAnimation closeAnimation;

	public void OnEnable()
	{
		Close ();
	}

	public void Open()
	{
		closeAnimation.enabled = false;
		openAnimation.enabled = true;
	}

	public void Close()
	{
		openAnimation.enabled = false;
		closeAnimation.enabled = true;
	}
}
