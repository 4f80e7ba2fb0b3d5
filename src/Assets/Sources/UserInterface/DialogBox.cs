using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogBox : MonoBehaviour
{
    public enum ActiveBgType
    {
        None,
        Dying
    }

    public delegate void OnDialogClose();

    public Image portrait;
    public Text headerText;
    public Text dialogText;
    public Image background;
    public GameObject dyingBackground;
    public Sprite[] portraits;

    // Seconds a line stays, by Settings.dialogueDuration: short, medium, long
    private static readonly float[] LINE_DURATIONS = { 2f, 3.5f, 5f };
    private const float SLOWDOWN_TIME_SCALE = 0.25f;
    private const float SEMI_TRANSPARENT_ALPHA = 0.6f;

    private OnDialogClose onClose;
    private float timeLeft;
    private bool slowedDown;
    // Lines asked for while a line that someone waits on is up take their turn after it, so every onClose is called
    private readonly Queue<Action> waiting = new Queue<Action>();

    public void Show(string portraitName, string headerKey, string textKey, OnDialogClose _onClose = null, bool slowDown = false, float speed = 1f, ActiveBgType bg = ActiveBgType.None, bool semiTransparent = true)
    {
        // Only a line with an onClose callback holds later lines back. A line without one is
        // simply replaced.
        if (onClose != null && gameObject.activeSelf)
        {
            waiting.Enqueue(() => Show(portraitName, headerKey, textKey, _onClose, slowDown, speed, bg, semiTransparent));
            return;
        }
        gameObject.SetActive(true);
        portrait.sprite = getPortrait(portraitName);
        headerText.text = TranslationHandler.Translate(headerKey);
        dialogText.text = TranslationHandler.Translate(textKey);
        if (dyingBackground != null)
        {
            dyingBackground.SetActive(bg == ActiveBgType.Dying);
        }
        if (background != null)
        {
            Color c = background.color;
            c.a = semiTransparent ? SEMI_TRANSPARENT_ALPHA : 1f;
            background.color = c;
        }
        onClose = _onClose;
        // dialogueDuration indexes LINE_DURATIONS, so it must be 0..2. Speed divides the time,
        // e.g. 3.5 s at speed 2 lasts 1.75 s, so speed must be above zero.
        timeLeft = LINE_DURATIONS[Session.getInstance().settings.dialogueDuration] / speed;
        // A paused game (timeScale 0) stays paused. A second slow-down line keeps the first one's
        // state.
        if (slowDown && !slowedDown && Time.timeScale > 0f)
        {
            slowedDown = true;
            Time.timeScale = SLOWDOWN_TIME_SCALE;
        }
    }

    /// <summary>
    /// Matches by sprite name and returns null when no portrait has that name.
    /// </summary>
    public Sprite getPortrait(string portraitName)
    {
        for (int i = 0; i < portraits.Length; i++)
        {
            if (portraits[i] != null && portraits[i].name == portraitName)
            {
                return portraits[i];
            }
        }
        return null;
    }

    public void CloseWindowInstantly()
    {
        // The dropped callback and the queued lines are never called.
        onClose = null;
        waiting.Clear();
        RestoreTime();
        gameObject.SetActive(false);
    }

    void Update()
    {
        // A slowed-down line runs in real time; a paused game (timeScale 0) holds the line
        if (slowedDown)
        {
            if (Time.timeScale > 0f)
            {
                timeLeft -= Time.unscaledDeltaTime;
            }
        }
        else
        {
            timeLeft -= Time.deltaTime;
        }
        if (timeLeft <= 0f)
        {
            Close();
        }
    }

    void Close()
    {
        // onClose is cleared before the call, so the callback can open a new waiting line.
        OnDialogClose callback = onClose;
        onClose = null;
        RestoreTime();
        gameObject.SetActive(false);
        if (callback != null)
        {
            callback();
        }
        // If the callback opened a line that waits, the queued lines stay behind it.
        if (waiting.Count > 0 && onClose == null)
        {
            waiting.Dequeue()();
        }
    }

    void RestoreTime()
    {
        if (slowedDown)
        {
            slowedDown = false;
            // Only the slow-down set here is undone. A timeScale changed meanwhile, such as a
            // pause, is kept.
            if (Time.timeScale == SLOWDOWN_TIME_SCALE)
            {
                Time.timeScale = 1f;
            }
        }
    }
}
