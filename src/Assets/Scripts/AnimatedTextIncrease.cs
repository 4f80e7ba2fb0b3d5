/*
 * Shows a prefix followed by a whole number that counts up toward its value. SetValue jumps
 * straight to the number. AddValue only raises the target and sets a speed that closes the gap in
 * countTime seconds, and Update steps toward it each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedTextIncrease : MonoBehaviour
{
    public Text text;
    // Seconds the counter takes to catch up with its value
    public float countTime = 0.5f;

    private string prefix = string.Empty;
    private int value;
    private float shownValue;
    private float countSpeed;

    public void SetPrefix(string _prefix)
    {
        prefix = _prefix;
        Refresh();
    }

    public void SetValue(int _value)
    {
        value = _value;
        shownValue = _value;
        Refresh();
    }

    public void AddValue(int amount)
    {
        value += amount;
        // For example, shown at 100, adding 50 with countTime 0.5 gives 100 per second, so the
        // text reaches 150 after half a second.
        countSpeed = (value - shownValue) / countTime;
    }

    void Update()
    {
        if (shownValue < value)
        {
            shownValue = Mathf.Min(value, shownValue + countSpeed * Time.deltaTime);
            Refresh();
        }
    }

    void Refresh()
    {
        text.text = prefix + (int)shownValue;
    }
}
