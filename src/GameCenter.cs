using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

// Online achievements and leaderboards through the platform's social service; nothing is sent
// before sign-in.
public class GameCenter : MonoBehaviour
{
    void Start()
    {
        Social.localUser.Authenticate(success =>
        {
            bcAnalytics.LogEvent(AnalyticEvent.AuthenticateGameCenter, success ? "success" : "failed");
        });
    }

    // The leaderboard and achievement buttons need a signed-in player.
    public static bool ShouldShowButtons()
    {
        return Social.localUser.authenticated;
    }

    public void UnlockAchievement(string achievementId)
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportProgress(achievementId, 100.0, null);
        }
    }

    public void ReportScore(int score, string leaderboardId)
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(score, leaderboardId, null);
        }
    }

    public void ResetAllAchievements()
    {
        if (Social.localUser.authenticated)
        {
            GameCenterPlatform.ResetAllAchievements(null);
        }
    }
}
