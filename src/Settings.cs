/*
 * Holds display, audio, control, vibration and dialogue options, starting from the current screen
 * mode and built-in defaults when constructed. Session calls Save and Load inside its own save
 * stream, so the two must handle the same fields in the same order. Load uses the file version to
 * skip fields older files lack and fills in defaults for them. Per-player arrays are sized by
 * Session.MAX_PLAYER_AMOUNT and written one player at a time.
 */
using System;
using System.IO;
using UnityEngine;

public class Settings
{
    public bool isFullscreen;
    public int screenW;
    public int screenH;
    public const string SCREEN_SHAKE_STR_FORMAT = "F0%";
    public static string SCREEN_SHAKE_STR_OFF = "generic_disabled";
    /// <summary>
    /// One entry per player slot, indexed by player number.
    /// </summary>
    public bool[] controlAcceleration;
    public bool[] gamepadStickLimitsMovement;
    public float[] vibrationAmount;
    public bool skipDeathAnim;
    public bool skipPlotConversations;
    public bool musicOn = true;
    public bool soundOn = true;
    public float soundVolume = 0.25f;
    public float musicVolume = 0.15f;
    public bool screenshakeEnabled = true;
    public float screenshakeAmount = 0.75f;
    public bool playTutorial = true;
    public short dialogueDuration = 1;

    public Settings()
    {
        // Starts from the display's current mode; Load overwrites these values from the file.
        isFullscreen = Screen.fullScreen;
        screenW = Screen.currentResolution.width;
        screenH = Screen.currentResolution.height;
        controlAcceleration = new bool[Session.MAX_PLAYER_AMOUNT];
        gamepadStickLimitsMovement = new bool[Session.MAX_PLAYER_AMOUNT];
        vibrationAmount = new float[Session.MAX_PLAYER_AMOUNT];
        for (int i = 0; i < Session.MAX_PLAYER_AMOUNT; i++)
        {
            controlAcceleration[i] = true;
            gamepadStickLimitsMovement[i] = false;
            vibrationAmount[i] = 1f;
        }
    }

    public void Load(BinaryReader reader, int saveVer)
    {
        musicOn = reader.ReadBoolean();
        musicVolume = reader.ReadSingle();
        soundOn = reader.ReadBoolean();
        soundVolume = reader.ReadSingle();
        isFullscreen = reader.ReadBoolean();
        screenW = reader.ReadInt32();
        screenH = reader.ReadInt32();
        // Sizes that are zero or negative are replaced by 1920 by 1080.
        if (screenW <= 0 || screenH <= 0)
        {
            screenW = 1920;
            screenH = 1080;
        }
        screenshakeEnabled = reader.ReadBoolean();
        screenshakeAmount = reader.ReadSingle();
        playTutorial = reader.ReadBoolean();
        for (int i = 0; i < Session.MAX_PLAYER_AMOUNT; i++)
        {
            controlAcceleration[i] = reader.ReadBoolean();
            gamepadStickLimitsMovement[i] = reader.ReadBoolean();
            // Vibration arrived with EXTRA_SETTINGS; older files hold only the two booleans per
            // player and get full vibration, 1.
            if (saveVer >= Session.Version.EXTRA_SETTINGS)
            {
                vibrationAmount[i] = reader.ReadSingle();
            }
            else
            {
                vibrationAmount[i] = 1f;
            }
        }
        if (saveVer >= Session.Version.EXTRA_SETTINGS)
        {
            dialogueDuration = reader.ReadInt16();
        }
        else
        {
            dialogueDuration = 1;
        }
        skipDeathAnim = reader.ReadBoolean();
        // Files older than SKIP_CONVERSATIONS leave this at its current value, which is false from
        // the constructor.
        if (saveVer >= Session.Version.SKIP_CONVERSATIONS)
        {
            skipPlotConversations = reader.ReadBoolean();
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(musicOn);
        writer.Write(musicVolume);
        writer.Write(soundOn);
        writer.Write(soundVolume);
        writer.Write(isFullscreen);
        // In fullscreen the stored resolution is saved; in a window its live size from Screen is
        // saved instead.
        if (isFullscreen)
        {
            writer.Write(screenW);
        }
        else
        {
            writer.Write(Screen.width);
        }
        if (isFullscreen)
        {
            writer.Write(screenH);
        }
        else
        {
            writer.Write(Screen.height);
        }
        writer.Write(screenshakeEnabled);
        writer.Write(screenshakeAmount);
        writer.Write(playTutorial);
        for (int i = 0; i < Session.MAX_PLAYER_AMOUNT; i++)
        {
            writer.Write(controlAcceleration[i]);
            writer.Write(gamepadStickLimitsMovement[i]);
            writer.Write(vibrationAmount[i]);
        }
        // Every field is always written, because Session writes every file at the current version.
        writer.Write(dialogueDuration);
        writer.Write(skipDeathAnim);
        writer.Write(skipPlotConversations);
    }
}
