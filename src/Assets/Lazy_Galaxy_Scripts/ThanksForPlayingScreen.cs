using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// End screen with buttons to return to the title, open a store page, or quit.
/// </summary>
public class ThanksForPlayingScreen: MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void GoBackToMain(){
		Debug.Log ("Going Back To Main");
		SceneManager.LoadScene ("TitleScreen");
	}
	public void VisitRebelStoryPage(){
		Application.OpenURL("https://store.steampowered.com/app/533050/Lazy_Galaxy_Rebel_Story");
	}
	public void QuitGame(){
		Session.Quit ();
	}
}
