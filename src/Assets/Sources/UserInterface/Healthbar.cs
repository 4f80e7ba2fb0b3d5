/*
 * A health bar that appears for a moment. SetValue fills the bar and the percentage text, and Show
 * starts a display cycle. Update fades everything in to 0.8 alpha over 0.5 s, holds it, fades out
 * over the last 0.5 s of SHOW_TIME, then deactivates the object. lastShown counts unscaled seconds
 * into the cycle, and -1 marks a finished cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class Healthbar : MonoBehaviour {
    public Image bgImage;
    public Image fillImage;
    public Text fillText;

    private float lastShown = 0.0f;
    private const float SHOW_TRANSPARENCY = 0.8f;
    private const float SHOW_TIME = 2.5f;
    private const float HIDE_TIME = 2.0f;
    // Use this for initialization
    void Start () {
		
	}

    private void SetTransparency(float val)
    {
        bgImage.color = new Color(bgImage.color.r, bgImage.color.g, bgImage.color.b, val);
        fillImage.color = new Color(fillImage.color.r, fillImage.color.g, fillImage.color.b, val);
        fillText.color = new Color(fillText.color.r, fillText.color.g, fillText.color.b, val);
    }

	// Update is called once per frame
	void Update () {
        // Between 0.5 s and 2.0 s neither branch runs, so the alpha keeps its last value.
        lastShown += Time.unscaledDeltaTime;

        if (lastShown < 0.5f)
        {
            SetTransparency(Mathf.SmoothStep(0.0f, SHOW_TRANSPARENCY, lastShown / 0.5f));
        } else 
            if (lastShown > SHOW_TIME - 0.5f)
        {
            // At 2.25 s the fade parameter is 0.5, halfway from 0.8 down to 0.
            SetTransparency(Mathf.SmoothStep(SHOW_TRANSPARENCY, 0.0f, (lastShown - (SHOW_TIME - 0.5f)) / 0.5f));
            if (lastShown >= SHOW_TIME)
            {
                lastShown = -1;
                gameObject.SetActive(false);
            }
        }
	}

    /// <summary>
    /// If the bar is visible or fading out, the cycle jumps back to 0.5 s, fully shown with no new
    /// fade-in. After a finished cycle (-1) the fade-in restarts from 0. Show does not activate the
    /// object itself.
    /// </summary>
    public void Show()
    {
        if (lastShown > 0.5f)
        {
            lastShown = 0.5f;
        } else if (lastShown < 0.0f)
        {
            lastShown = 0.0f;
        }
    }

    public void SetValue(float health_percent)
    {
        // health_percent is a 0..1 fraction: 0.456 shows as 46%.
        fillText.text = Mathf.Round(health_percent * 100.0f) + "%";
        fillImage.fillAmount = health_percent;
    }
}
