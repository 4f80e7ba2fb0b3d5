/*
 * Shows the panel for duration seconds of scaled game time, then hides it.
 */
using UnityEngine;

public class WarningPanel : MonoBehaviour
{
    private float timeLeft;

    public void Show(float duration)
    {
        timeLeft = duration;
        gameObject.SetActive(true);
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            gameObject.SetActive(false);
        }
    }
}
