/*
 * End-of-game screen. Show activates the screen, shows the given text and the session's current
 * score, then records the score, marks the game as no longer in progress and saves the session.
 * BackToTitle loads the title scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameCompleteMenu : MonoBehaviour
{
    public Text completeText;
    public Text scoreText;

    public void Show(string translatedText)
    {
        gameObject.SetActive(true);
        Session session = Session.getInstance();
        completeText.text = translatedText;
        scoreText.text = TranslationHandler.Translate("score") + session.currentScore;
        // The score is recorded and gameInProgress is cleared before Save, so the saved session
        // holds both changes.
        session.WriteDownScore();
        session.gameInProgress = false;
        session.Save();
    }

    public void BackToTitle()
    {
        SceneManager.LoadScene("TitleScreen");
    }
}
