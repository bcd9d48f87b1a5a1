// SDK stand-in: Heyzap ads (no network: a fetch always loads, a shown ad closes at once; messages arrive next frame).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
	public delegate void AdDisplayListener(string adState, string adTag);

	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		public static void Start(string publisherId, int options)
		{
			Debug.Log("Heyzap: Start(" + publisherId + ", " + options + ")");
		}

		public static bool OnBackPressed()
		{
			Debug.Log("Heyzap: OnBackPressed");
			return false;
		}

		public static void ShowMediationTestSuite()
		{
			Debug.Log("Heyzap: ShowMediationTestSuite");
		}
	}

	// The native SDK's messages reach the game on a later frame, through an object of its own.
	class HZMessages : MonoBehaviour
	{
		static HZMessages instance;
		static readonly Queue<Action> pending = new Queue<Action>();

		public static void Send(string placement, AdDisplayListener listener, string adState)
		{
			if (instance == null)
			{
				var go = new GameObject("HeyzapAds");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<HZMessages>();
			}
			pending.Enqueue(() =>
			{
				Debug.Log("Heyzap: " + placement + " " + adState);
				if (listener != null)
					listener(adState, string.Empty);
			});
		}

		void Update()
		{
			for (int n = pending.Count; n > 0; n--)
				pending.Dequeue()();
		}
	}

	class HZPlacement
	{
		readonly string name;
		AdDisplayListener listener;
		bool available;

		public HZPlacement(string name)
		{
			this.name = name;
		}

		public void SetDisplayListener(AdDisplayListener listener)
		{
			this.listener = listener;
		}

		/// <summary>
		/// Always succeeds at once here; in the Heyzap SDK a fetch goes over the network and can
		/// fail.
		/// </summary>
		public void Fetch()
		{
			Debug.Log("Heyzap: " + name + ".Fetch");
			available = true;
			HZMessages.Send(name, listener, "available");
		}

		public bool IsAvailable()
		{
			return available;
		}

		public void Show()
		{
			Debug.Log("Heyzap: " + name + ".Show");
			if (!available)
			{
				HZMessages.Send(name, listener, "failed");
				return;
			}
			available = false;
			HZMessages.Send(name, listener, "show");
			HZMessages.Send(name, listener, "hide");
		}
	}

	public static class HZInterstitialAd
	{
		static readonly HZPlacement ad = new HZPlacement("HZInterstitialAd");

		public static void SetDisplayListener(AdDisplayListener listener) { ad.SetDisplayListener(listener); }
		public static void Fetch() { ad.Fetch(); }
		public static bool IsAvailable() { return ad.IsAvailable(); }
		public static void Show() { ad.Show(); }
	}

	public static class HZVideoAd
	{
		static readonly HZPlacement ad = new HZPlacement("HZVideoAd");

		public static void SetDisplayListener(AdDisplayListener listener) { ad.SetDisplayListener(listener); }
		public static void Fetch() { ad.Fetch(); }
		public static bool IsAvailable() { return ad.IsAvailable(); }
		public static void Show() { ad.Show(); }
	}

	public class HZBannerShowOptions
	{
		public const string POSITION_TOP = "top";

		public string Position = "bottom";
	}

	public static class HZBannerAd
	{
		static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener displayListener)
		{
			listener = displayListener;
		}

		public static void ShowWithOptions(HZBannerShowOptions options)
		{
			Debug.Log("Heyzap: HZBannerAd.ShowWithOptions(" + options.Position + ")");
			HZMessages.Send("HZBannerAd", listener, "loaded");
		}

		/// <summary>
		/// Only logs; the Heyzap SDK removes the shown banner.
		/// </summary>
		public static void Hide()
		{
			Debug.Log("Heyzap: HZBannerAd.Hide");
		}
	}
}
