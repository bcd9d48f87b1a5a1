using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

// Facebook connect: the options button logs in, and the total stars are posted as the player's
// score.
public class bcFaceBook : MonoBehaviour
{
    void Awake()
    {
        FB.Init();
    }

    public void DoLogin()
    {
        // Posting scores needs the publish permission.
        FB.LogInWithPublishPermissions(new[] { "publish_actions" }, result =>
        {
            Debug.Log("Facebook login: " + (result.Error ?? (result.Cancelled ? "cancelled" : "done")));
        });
    }

    public void ReportStars(int stars)
    {
        if (FB.IsLoggedIn)
        {
            FB.API("/me/scores", HttpMethod.POST, null, new Dictionary<string, string> { { "score", stars.ToString() } });
        }
    }
}
