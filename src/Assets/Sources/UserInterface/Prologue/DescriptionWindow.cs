/*
 * Shows a name and a description, both run through TranslationHandler.TranslateRichText, and can
 * append a translated hint after a blank line.
 */
using UnityEngine;
using UnityEngine.UI;

public class DescriptionWindow : MonoBehaviour {
    
    public Text name;
    public Text description;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetText(string _name, string _desc, bool showUnlockHint)
    {
        name.text = TranslationHandler.TranslateRichText(_name);
        description.text = TranslationHandler.TranslateRichText(_desc);
        if (showUnlockHint)
        {
            description.text += "\n\n" + TranslationHandler.TranslateRichText("char_not_fully_unlocked");
        }
    }
}
