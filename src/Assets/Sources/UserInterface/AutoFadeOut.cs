/*
 * Each time the component is enabled, fades fadeImage's alpha in from 0 to 1 over fadeTime
 * seconds, keeping its red, green and blue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AutoFadeOut : MonoBehaviour
{
    public Image fadeImage;
    public float fadeTime = 1f;

    // The game may be stopped (timeScale 0) when the fade starts
    void OnEnable()
    {
        StartCoroutine(Fade());
    }

    IEnumerator Fade()
    {
        Color c = fadeImage.color;
        float t = 0;
        while (t < fadeTime)
        {
            // SmoothStep eases both ends: halfway through, t / fadeTime = 0.5 gives alpha 0.5.
            fadeImage.color = new Color(c.r, c.g, c.b, Mathf.SmoothStep(0f, 1f, t / fadeTime));
            t += Time.unscaledDeltaTime;
            yield return null;
        }
        fadeImage.color = new Color(c.r, c.g, c.b, 1f);
    }
}
