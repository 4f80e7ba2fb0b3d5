/*
 * Shows one toast message at a time. Show translates the text, sets a countdown and activates the
 * panel. Update counts the time down in unscaled time, so a timeScale of zero does not stop it,
 * and hides the panel when the time runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToastPanel : MonoBehaviour
{
    public static ToastPanel activeToastPanel;

    public Text toastText;
    public float showTime = 2f;

    private float timeLeft;

    void Awake()
    {
        // The static field is set once in Awake and stays set while the panel is hidden, because
        // Awake does not run again when the panel is reactivated.
        activeToastPanel = this;
        gameObject.SetActive(false);
    }

    // Takes a language key or an already translated text
    public void Show(string text, bool longer, bool cancelSound)
    {
        toastText.text = TranslationHandler.Translate(text);
        // A longer toast gets double the time: with showTime 2, it stays up for 4 seconds.
        timeLeft = longer ? showTime * 2f : showTime;
        if (cancelSound)
        {
            MusicHolder.instance.PlayButtonCancel();
        }
        gameObject.SetActive(true);
    }

    void Update()
    {
        timeLeft -= Time.unscaledDeltaTime;
        if (timeLeft <= 0f)
        {
            gameObject.SetActive(false);
        }
    }
}
