// Engine stand-in: Social API on a local platform (the local user signs in at once; achievements and scores are logged and kept in memory).
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly LocalUser user = new LocalUser();
		internal static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			double kept;
			if (user.authenticated && (!achievements.TryGetValue(achievementID, out kept) || progress > kept))
				achievements[achievementID] = progress;
			Debug.Log("Social: ReportProgress(" + achievementID + ", " + progress + ")" + (user.authenticated ? "" : " refused: not signed in"));
			if (callback != null)
				callback(user.authenticated);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if (user.authenticated && (!bestScores.TryGetValue(board, out best) || score > best))
				bestScores[board] = score;
			Debug.Log("Social: ReportScore(" + score + ", " + board + ")" + (user.authenticated ? " best " + bestScores[board] : " refused: not signed in"));
			if (callback != null)
				callback(user.authenticated);
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("Social: local user signed in");
				if (callback != null)
					callback(true);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ResetAllAchievements(Action<bool> callback)
		{
			Debug.Log("GameCenter: ResetAllAchievements (" + Social.achievements.Count + " cleared)");
			Social.achievements.Clear();
			if (callback != null)
				callback(true);
		}
	}
}
