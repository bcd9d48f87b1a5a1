/*
 * Wraps native Android alert and review prompts and tracks the state of one yes/no dialog.
 * OnEnable subscribes to the plugin's button and cancel events and OnDisable removes them, so the
 * dialog fields only update while this component is enabled. ShowYesNoAlertDialog sets
 * dialogShowing, a button click or cancel clears it, and callers poll IsAlertDialogShowing before
 * reading GetAlertDialogResult.
 */
using UnityEngine;
using Prime31;

public class EtcUtils : MonoBehaviour {
	bool isAmazonAppStore = false;
	Achievements achievements;
	bool dialogShowing = false;
	bool dialogResult = false;

	void Awake() {
		achievements = FindObjectOfType<Achievements>();
	}

	void OnEnable() {
		EtceteraAndroidManager.alertButtonClickedEvent += AlertButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent += AlertCancelled;
	}

	void OnDisable() {
		EtceteraAndroidManager.alertButtonClickedEvent -= AlertButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= AlertCancelled;
	}

	void AlertCancelled() {
		dialogShowing = false;
	}

	void AlertButtonClicked(string text) {
		// Only a button labelled Yes or Ok counts as acceptance; a cancel leaves the previous
		// result unchanged.
		dialogResult = text == "Yes" || text == "Ok";
		dialogShowing = false;
		Debug.Log("alert button clicked: " + text);
	}

	public void CheckShouldRate() {
		if (achievements.GetNumUnlockedTrophies() >= 2) {
			EtceteraAndroid.askForReview(0, 0, 48, "Rate Galaxy Groove", "Enjoying the game? Ratings and feedback help us create new updates.", isAmazonAppStore);
		}
	}

	public void OpenAppstorePage(string AppId) {
		Application.OpenURL("market://details?id=" + AppId);
	}

	public void TakeScreenshot() {
	}


	public void ShowDialog(string title, string message) {
		EtceteraAndroid.showAlert(title, message, "OK");
	}

	public void ShowYesNoAlertDialog(string title, string message) {
		dialogShowing = true;
		EtceteraAndroid.showAlert(title, message, "Yes", "No");
	}

	public bool IsAlertDialogShowing() {
		return dialogShowing;
	}

	public bool GetAlertDialogResult() {
		return dialogResult;
	}

}
