/*
 * Drives the in-game pause menu's two exits: a confirmation dialog whose callbacks either reopen
 * this menu or save the session and load the TitleScreen scene, and a settings panel that hides
 * this menu while it is open and hands control back through the close callback registered on it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PauseMenu : MonoBehaviour
{
    public GamepadMenu activeMenu;
    public SettingsPanel activeSettings;

    public void ConfirmExit()
    {
        activeMenu.interactable = false;
        ModalQuestionPanel.currentBox.Show(TranslationHandler.Translate("quit_to_main_confirm"), TranslationHandler.Translate("no"), TranslationHandler.Translate("yes"), () => { Debug.Log("No Action"); activeMenu.TurnOn(); }, () => { Session.getInstance().Save(); MasterLevelManager.activeManager.LoadScene("TitleScreen"); }, true);
    }

    public void OpenSettings()
    {
        Debug.Log("Opening settings");
        activeSettings.gameObject.SetActive(true);
        activeSettings.Open(false);

        Debug.Log("Settings are open");
        activeSettings.closeCall = CloseSettings;

        // Scaling to zero hides the menu while its GameObject stays active, so CloseSettings only
        // has to restore the scale and turn the menu back on.
        transform.localScale = Vector3.zero;
        activeMenu.interactable = false;
    }

    public void CloseSettings()
    {
        Debug.Log("Closing settings");
        transform.localScale = Vector3.one;
        activeMenu.TurnOn();
    }
}
