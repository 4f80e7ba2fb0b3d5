using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DefeatMenu : MonoBehaviour
{
    public Image bossPortrait;
    public Image progressBar;
    public Text scoreText;

    // The run is over: its score goes to the leaderboard
    public void Show(bool bossReached, Sprite portrait, float progress)
    {
        gameObject.SetActive(true);
        Session session = Session.getInstance();
        bossPortrait.sprite = portrait;
        // A black portrait marks a boss that the run never reached.
        bossPortrait.color = bossReached ? Color.white : Color.black;
        // fillAmount is clamped to 0..1, so progress is the fraction of the level done.
        progressBar.fillAmount = progress;
        scoreText.text = TranslationHandler.Translate("score") + session.currentScore;
        session.WriteDownScore();
        session.gameInProgress = false;
    }

    // Easy mode retries the level it lost, with the perks and losses of the run; otherwise the run starts over
    public void Retry()
    {
        Session session = Session.getInstance();
        bool easyMode = session.difficultyMode == Session.DIFFICULTY_MODE.EASY;
        // Outside easy mode this passes level 0 and false, so the next game starts from the first
        // level.
        session.PrepareForGame(session.currentPlayerAmount, easyMode ? session.levelNum : 0, true, easyMode);
        SceneManager.LoadScene("BattleScene");
    }

    public void BackToTitle()
    {
        SceneManager.LoadScene("TitleScreen");
    }
}
