// SDK stand-in: Prime31 Etcetera for Android (the review prompt and alerts are logged; an alert answers with its first button).
using System;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore = false)
		{
			Debug.Log("Etcetera: askForReview(" + launchesUntilPrompt + ", " + hoursUntilFirstPrompt + ", " + hoursBetweenPrompts + ", \"" + title + "\", \"" + message + "\", " + isAmazonAppStore + ")");
		}

		public static void showAlert(string title, string message, string positiveButton)
		{
			showAlert(title, message, positiveButton, null);
		}

		public static void showAlert(string title, string message, string positiveButton, string negativeButton)
		{
			Debug.Log("Etcetera: alert \"" + title + "\": \"" + message + "\" [" + positiveButton + (negativeButton == null ? "" : "|" + negativeButton) + "] -> " + positiveButton);
			// Clicks the positive button at once; the real plugin waits for the user.
			EtceteraAndroidManager.ButtonClicked(positiveButton);
		}
	}

	public static class EtceteraAndroidManager
	{
		public static event Action<string> alertButtonClickedEvent;
#pragma warning disable 0067 // the stand-in's alerts are never cancelled
		public static event Action alertCancelledEvent;
#pragma warning restore 0067

		internal static void ButtonClicked(string button)
		{
			if (alertButtonClickedEvent != null)
				alertButtonClickedEvent(button);
		}
	}
}
