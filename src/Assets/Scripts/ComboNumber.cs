/*
 * Shows "x" and a combo count. The number pops in at 1.5 scale and shrinks back to normal over
 * showTime before hiding itself. Restart resets the timer and shows it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboNumber : MonoBehaviour
{
    public Text text;
    public float showTime = 1f;

    private float timeLeft;

    public void Restart(ulong combo)
    {
        text.text = "x" + combo;
        timeLeft = showTime;
        transform.localScale = Vector3.one * 1.5f;
        gameObject.SetActive(true);
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.5f, timeLeft / showTime);
        if (timeLeft <= 0f)
        {
            gameObject.SetActive(false);
        }
    }
}
