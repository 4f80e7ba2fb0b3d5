/*
 * Drives a settings menu whose controls read from and write into the shared Session's settings
 * object, then apply each change right away: audio through MusicHandler.RefreshMusicSounds, and
 * display through Unity's Screen. Awake hides the panel and builds a list of resolutions. Open
 * shows the main screen with every sub-panel hidden. Each Show method switches to one sub-panel
 * and loads the stored values into its controls, and GoBackToMainSettingScreen returns to the main
 * screen. Close hides the panel, saves the session, and then runs the optional closeCall callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class SettingsPanel: MonoBehaviour {
	/// <summary>
	/// Set to true by Open and to false by Close.
	/// </summary>
	[HideInInspector]
	public bool isOpen =false;
	/// <summary>
	/// Set to true while a sub-panel (sound, graphics, gameplay or gamepad) is showing, and cleared
	/// by GoBackToMainSettingScreen and Close.
	/// </summary>
	[HideInInspector]
	public bool isSubOpen =false;

	Session session;

	public delegate void OnClose();
	public Slider soundSlider;
	public Slider musicSlider;
	public Slider screenShakeSlider;
	public Slider resolutionSlider; 
	public Text dialogDurationText;
	public Slider dialogDurationSlider;
	public Text vibration1Text;
	public Slider vibration1Slider;
	public Text vibration2Text;
	public Slider vibration2Slider;
	public Button resolutionButton ;
	/// <summary>
	/// Invoked at the end of Close, after the session has been saved; it may be left null.
	/// </summary>
	public OnClose closeCall;
	/// <summary>
	/// Screen.resolutions with consecutive entries of equal width and height merged into one. The
	/// selection index, the slider and the label all refer to this array.
	/// </summary>
	Resolution[] resolutions;
	Resolution[] availableResolutions;

	public Text selectedResolutionText;
	public Text fullscreenText;

	[HideInInspector]
	public int selectedResolutionIndex;
	public Text screenshakeText;
	public GamepadMenu graphicSettingsPanel;
	public GamepadMenu soundSettingsPanel;
	public GamepadMenu mainSettingsPanel;
	public GamepadMenu gameplaySettingsPanel;
	public GamepadMenu gamepadSettingsPanel;
	public GameObject mainSettingsContainer;
	public GamepadMenu activeMenu;
	public Text settingsTitle;
	public Toggle p1Acceleration;
	public Toggle p1GamepadStickLimit;
	public Toggle p2Acceleration;
	public Toggle p2GamepadStickLimit;
	public Toggle toggleDeathAnim;
	public Toggle toggleConversations;
	public Toggle toggleTutorial;

	/// <summary>
	/// Translation keys indexed by settings.dialogueDuration, so that value must stay between 0 and
	/// 2.
	/// </summary>
	private static readonly string[] DIALOG_LINES = { "dialog_short", "dialog_medium", "dialog_long" };

	// Use this for initialization
	void Awake () {
		session = Session.getInstance ();
		// The panel starts hidden; Open is what shows it.
		this.gameObject.SetActive (false);
		//determine the width and the height for the resolution selection

		availableResolutions = Screen.resolutions;
		// Two passes: this one counts the distinct sizes to size the array, and the second fills
		// it. Both must use the same test. Only neighbouring entries are compared, and the first
		// of each run is kept. For example, 1280x720, 1280x720 and 1920x1080 give a count of 2,
		// and the array becomes [1280x720, 1920x1080].
		int uniqueResolutions = 1;
		for(int i=1;i<availableResolutions.Length;i++){
			if(availableResolutions[i].width!=availableResolutions[i-1].width || availableResolutions[i].height!=availableResolutions[i-1].height){
				uniqueResolutions++;
			}
		}
		resolutions =new Resolution[uniqueResolutions];
		resolutions [0] = availableResolutions [0];
		int currentIndex = 1;
		for(int i=1;i<availableResolutions.Length;i++){
			if(availableResolutions[i].width!=availableResolutions[i-1].width || availableResolutions[i].height!=availableResolutions[i-1].height){
				resolutions[currentIndex]=availableResolutions[i];
				currentIndex++;
			}
		}





	}

	void Start () {

	}
	void Update () {

	}

	public void Open(bool languageSettingsEnabled){
		//initial defaults
		this.gameObject.SetActive (true);
		MusicHolder.instance.PlayButtonConfirm ();

		// Resets the view to the main screen every time, whichever sub-panel was showing when the
		// panel was last closed.
		soundSettingsPanel.gameObject.SetActive (false);
		mainSettingsContainer.gameObject.SetActive (true);
		graphicSettingsPanel.gameObject.SetActive (false);
		gameplaySettingsPanel.gameObject.SetActive (false);
		gamepadSettingsPanel.gameObject.SetActive (false);

		isOpen = true;
	}
	public void Close(){
		isOpen = false;
		isSubOpen = false;
		gameObject.SetActive (false);
		Debug.Log ("Close call");
		Debug.Log (closeCall);
		// Settings changed in any sub-panel are only written to session memory, so this save is
		// where they are stored.
		Session.getInstance ().Save ();
		if (closeCall != null) {
			closeCall ();
		}
	}

	public void ConfirmFullDataReset(){
		// The first of two confirmations. ReallyConfirmReset is passed to the modal as its
		// callback, and only the second modal leads to DoFullReset.
		ModalQuestionPanel.currentBox.Show (TranslationHandler.Translate ("full_reset_confirmation"), TranslationHandler.Translate ("reset_yes"), TranslationHandler.Translate ("reset_no"), ReallyConfirmReset);
	}
	public void ReallyConfirmReset(){
		ModalQuestionPanel.currentBox.Show(TranslationHandler.Translate("full_reset_confirmation_really"),TranslationHandler.Translate("reset_yes_really"),TranslationHandler.Translate("reset_no_really"),DoFullReset);
	}
	void DoFullReset(){
		Session.getInstance ().fullReset ();
		// Loads the title scene right after the session is wiped.
		SceneManager.LoadScene ("TitleScreen");
	}
	public void ToggleFullscreen(){
		MusicHolder.instance.PlayButtonConfirm();
		session.settings.isFullscreen = !session.settings.isFullscreen;
		// The stored flag is flipped first and then applied, so Screen and settings stay in
		// agreement. ApplyResolution reuses this flag.
		Screen.fullScreen = session.settings.isFullscreen;
		Debug.Log ("TOGGLING FULLSCREEN");
	}

	public void ToggleSound(){
		session.settings.soundOn = !session.settings.soundOn;
		MusicHandler.RefreshMusicSounds();
		MusicHolder.instance.PlayButtonConfirm();
	}
	public void ToggleMusic(){
		session.settings.musicOn = !session.settings.musicOn;
		MusicHandler.RefreshMusicSounds();
		MusicHolder.instance.PlayButtonConfirm();
	}
	public void ChangeSoundVolume(){
		session.settings.soundVolume = soundSlider.value;
		MusicHandler.RefreshMusicSounds();
		MusicHolder.instance.PlayButtonConfirm();
	}
	public void ChangeMusicVolume(){
		session.settings.musicVolume = musicSlider.value;
		MusicHandler.RefreshMusicSounds();
		MusicHolder.instance.PlayButtonConfirm();

	}
	public void LowerResolution(){
		resolutionButton.interactable = true;
		// Wraps around: lowering from index 0 selects the last resolution. Like
		// IncreaseResolution, this only changes the label and enables the apply button; the screen
		// does not change until ApplyResolution runs.
		if (selectedResolutionIndex > 0) {

			selectedResolutionIndex--;
		} else {
			selectedResolutionIndex = resolutions.Length - 1;
		}
		RefreshResolutionOptions();



	}
	public void ChangeResolution(){ 
		resolutionButton.interactable = true;
		// The slider's maxValue is set to resolutions.Length - 1 in ShowGraphicSettings, so the
		// truncated value is a valid index.
		selectedResolutionIndex = (int)resolutionSlider.value;
		RefreshResolutionOptions();
		MusicHolder.instance.PlayButtonConfirm();
	}
	public void ChangeDialogTime(){ 

		// The slider value is cast to short and used later as an index into DIALOG_LINES. For
		// example, a value of 1 selects "dialog_medium".
		session.settings.dialogueDuration = (short)dialogDurationSlider.value;
		RefreshDialogOptions();
		MusicHolder.instance.PlayButtonConfirm();
	}
	void RefreshDialogOptions(){
		// Translates the chosen length key and inserts it into the translated "dialog_time" format
		// string.
		dialogDurationText.text = string.Format(TranslationHandler.Translate("dialog_time"),TranslationHandler.Translate(DIALOG_LINES[session.settings.dialogueDuration]));
	}

	public void IncreaseResolution(){
		resolutionButton.interactable = true;
		selectedResolutionIndex++;
		// Wraps around: moving past the last resolution returns to index 0.
		if (selectedResolutionIndex >= resolutions.Length) {
			
			selectedResolutionIndex = 0;
		}
		RefreshResolutionOptions();
	}

	public void RefreshResolutionOptions(){
		selectedResolutionText.text = ""+resolutions[selectedResolutionIndex].width+"x"+resolutions[selectedResolutionIndex].height;
	}
	public void ApplyResolution(){
		// Disables the apply button until a new resolution is chosen. The chosen size is stored in
		// settings before it is applied, so ShowGraphicSettings can find it again later.
		resolutionButton.interactable = false;
		session.settings.screenW = resolutions[selectedResolutionIndex].width;
		session.settings.screenH = resolutions[selectedResolutionIndex].height;

		Screen.SetResolution (session.settings.screenW, session.settings.screenH, session.settings.isFullscreen);
		MusicHolder.instance.PlayButtonConfirm();
	}

	public void ShowSoundSettings(){
		MusicHolder.instance.PlayButtonConfirm();
		isSubOpen = true;
		mainSettingsPanel.interactable = false;
		mainSettingsContainer.gameObject.SetActive (false);
		soundSettingsPanel.gameObject.SetActive (true);
		soundSlider.value = session.settings.soundVolume;
		musicSlider.value = session.settings.musicVolume;
		settingsTitle.text = TranslationHandler.Translate ("sound_settings_panel");
	}

	public void ShowGraphicSettings(){
		MusicHolder.instance.PlayButtonConfirm();
		isSubOpen = true;
		mainSettingsPanel.interactable = false;
		soundSettingsPanel.gameObject.SetActive (false);

		graphicSettingsPanel.gameObject.SetActive (true);

		// If no entry matches the stored width and height exactly, index 0 is selected. On a
		// match, the first matching index is used.
		selectedResolutionIndex=0;
		//determine closes match
		for(int i =0;i<resolutions.Length;i++){

			if(resolutions[i].width == session.settings.screenW && resolutions[i].height == session.settings.screenH){

				selectedResolutionIndex = i;
				break;
			}
		}
		resolutionSlider.maxValue = resolutions.Length - 1;
		resolutionSlider.value = selectedResolutionIndex;
		// Set after the slider is updated, so the panel opens with nothing pending to apply.
		resolutionButton.interactable = false;
		mainSettingsContainer.gameObject.SetActive (false);
		RefreshResolutionOptions ();
		settingsTitle.text = TranslationHandler.Translate ("graphics_settings_panel");
	}
	/// <summary>
	/// Copies each player's flags into the toggles; index 0 is player 1 and index 1 is player 2.
	/// </summary>
	void RefreshGamepadToggles(){
		Debug.Log ("ACC1:"+session.settings.controlAcceleration [0]);
		Debug.Log ("LIMIT1:"+session.settings.gamepadStickLimitsMovement[0]);
		if (session.settings.controlAcceleration [0]) {
			p1Acceleration.isOn = true;
		} else {
			p1Acceleration.isOn = false;
		}
		if (session.settings.gamepadStickLimitsMovement [0]) {
			p1GamepadStickLimit.isOn = true;
		} else {
			p1GamepadStickLimit.isOn = false;
		}
		if (session.settings.controlAcceleration [1]) {
			p2Acceleration.isOn = true;
		} else {
			p2Acceleration.isOn = false;
		}
		if (session.settings.gamepadStickLimitsMovement [1]) {
			p2GamepadStickLimit.isOn = true;
		} else {
			p2GamepadStickLimit.isOn = false;
		}
	}
	/// <summary>
	/// Each toggle shows the stored flag as it is. The handlers at the end of the class write isOn
	/// back to the same fields.
	/// </summary>
	void RefreshGameplayToggles(){
		if (session.settings.playTutorial) {
			toggleTutorial.isOn = true;
		} else {
			toggleTutorial.isOn = false;
		}
		if(session.settings.skipDeathAnim){
			toggleDeathAnim.isOn = true;
		}else{
			toggleDeathAnim.isOn = false;
		}
		if (session.settings.skipPlotConversations) {
			toggleConversations.isOn = true;
		} else {
			toggleConversations.isOn = false;
		}
	}
	public void ShowGameplaySettings(){
		MusicHolder.instance.PlayButtonConfirm();
		isSubOpen = true;
		mainSettingsPanel.interactable = false;
		mainSettingsContainer.gameObject.SetActive (false);
		gameplaySettingsPanel.gameObject.SetActive (true);
		RefreshGameplayToggles ();
		screenShakeSlider.value = session.settings.screenshakeAmount;
		formatScreenshakeText ();

		dialogDurationSlider.value = session.settings.dialogueDuration;
		RefreshDialogOptions ();
		settingsTitle.text = TranslationHandler.Translate ("gameplay_settings_panel");
	}
	public void ShowGamepadSettings(){
		MusicHolder.instance.PlayButtonConfirm();
		isSubOpen = true;
		mainSettingsPanel.interactable = false;
		mainSettingsContainer.gameObject.SetActive (false);
		gamepadSettingsPanel.gameObject.SetActive (true);


		RefreshGamepadToggles ();
		formatVibrationSliderText (vibration1Slider, vibration1Text, session.settings.vibrationAmount [0], "gamepad_vibration_p1");
		formatVibrationSliderText (vibration2Slider, vibration2Text, session.settings.vibrationAmount [1], "gamepad_vibration_p2");

		settingsTitle.text = TranslationHandler.Translate ("gamepad_settings_panel");
	}


	void formatScreenshakeText(){
		// Shows a positive amount as a truncated percentage (0.756 becomes "75%") and zero as the
		// translated "off" string.
		screenshakeText.text = string.Format(TranslationHandler.Translate("screen_shake"),session.settings.screenshakeAmount>0?((int)(session.settings.screenshakeAmount*100))+"%":TranslationHandler.Translate(Settings.SCREEN_SHAKE_STR_OFF));
	}
	/// <summary>
	/// Also moves the slider to val, so it can be used both to load a value and to refresh the
	/// label after a change. Values up to 0.05 are labelled "off" even though the stored amount is
	/// kept as it is; for example, 0.04 is stored but shown as "off".
	/// </summary>
	void formatVibrationSliderText(Slider slider,Text text,float val,string vibration_line){
		slider.value = val;
		text.text = string.Format(TranslationHandler.Translate(vibration_line),val>0.05f?((int)(val*100))+"%":TranslationHandler.Translate(Settings.SCREEN_SHAKE_STR_OFF));
	}


	public void GoBackToMainSettingScreen(){
		MusicHolder.instance.PlayButtonConfirm();
		isSubOpen = false;
		soundSettingsPanel.gameObject.SetActive (false);
		graphicSettingsPanel.gameObject.SetActive (false);
		gameplaySettingsPanel.gameObject.SetActive (false);
		gamepadSettingsPanel.gameObject.SetActive (false);

		mainSettingsContainer.gameObject.SetActive (true);
		// Undoes the interactable = false that each Show method sets on the main menu.
		mainSettingsPanel.TurnOn ();
		settingsTitle.text = TranslationHandler.Translate ("settings_panel");
	}
	public void ChangeScreenShakeAmount(){
		MusicHolder.instance.PlayButtonConfirm();
		// Slider values at or below 0.01 snap to 0 and turn screen shake off, so the label then
		// shows "off" rather than "0%".
		if (screenShakeSlider.value > 0.01f) {
			session.settings.screenshakeEnabled = true;
			session.settings.screenshakeAmount = screenShakeSlider.value;
		} else {
			session.settings.screenshakeAmount = 0;
			session.settings.screenshakeEnabled =false;
		}
	
		formatScreenshakeText ();
	}

	public void ChangeP1VibrationAmount(){
		MusicHolder.instance.PlayButtonConfirm();

		// The raw slider value is stored with no threshold; only the label applies the 0.05
		// cutoff.
		session.settings.vibrationAmount [0] = vibration1Slider.value;

		formatVibrationSliderText (vibration1Slider, vibration1Text, session.settings.vibrationAmount [0], "gamepad_vibration_p1");
	}

	public void ChangeP2VibrationAmount(){
		MusicHolder.instance.PlayButtonConfirm();

		session.settings.vibrationAmount [1] = vibration2Slider.value;

		formatVibrationSliderText (vibration2Slider, vibration2Text, session.settings.vibrationAmount [1], "gamepad_vibration_p2");
	}

	public void ChangeLanguage(string language){
		MusicHolder.instance.PlayButtonConfirm();

		// Only "en" and "ru" are accepted. Any other code returns after the confirm sound has
		// played, without changing the language or the scene.
		switch(language){
		case "en":
			TranslationHandler.getInstance ().SetLanguage ("en");
			break;
		case "ru":
			TranslationHandler.getInstance ().SetLanguage ("ru");
			break;
		default:
			return;
		}
		// Reloads the title scene after the language has been switched.
		SceneManager.LoadScene ("TitleScreen");
	}

	public void toggleP1Acceleration(bool isOn){
		MusicHolder.instance.PlayButtonConfirm();
		Debug.Log ("old value" + isOn);
		// Index 0 is player 1, and the toggle state is written directly into the setting.
		session.settings.controlAcceleration [0] =isOn;
	}

	public void toggleP1GamepadLimit(bool isOn){
		MusicHolder.instance.PlayButtonConfirm();
		Debug.Log ("new value" + isOn);
		session.settings.gamepadStickLimitsMovement [0] = isOn;
	}

	public void toggleP2Acceleration(bool isOn){
		MusicHolder.instance.PlayButtonConfirm();
		session.settings.controlAcceleration [1] = isOn;
	}
	public void toggleP2GamepadLimit(bool isOn){
		MusicHolder.instance.PlayButtonConfirm();
		session.settings.gamepadStickLimitsMovement [1] = isOn;
	}
	public void enableTutorial(bool isOn){
		MusicHolder.instance.PlayButtonConfirm();
		session.settings.playTutorial = isOn;
	}
	public void enableDeathAnim(bool isOn){
		MusicHolder.instance.PlayButtonConfirm();
		// The toggle's state goes straight into skipDeathAnim, the same field
		// RefreshGameplayToggles reads it from.
		session.settings.skipDeathAnim = isOn;
	}

	public void enablePlotConversations(bool isOn){
		MusicHolder.instance.PlayButtonConfirm();
		// Likewise, this toggle is paired with skipPlotConversations.
		session.settings.skipPlotConversations = isOn;
	}
}
