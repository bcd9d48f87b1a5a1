using UnityEngine;
using TMPro;

// Level name and attempt number, shown while the level counts down.
public class Prerace : MonoBehaviour
{
    public TMP_Text levelNameText;
    public TMP_Text attemptText;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    // attempts counts the runs already ended this session, so the first run is attempt 1.
    public void SetAttempt(int attempts)
    {
        attemptText.text = "Attempt " + (attempts + 1);
    }

    public void SetLevelName(string levelName)
    {
        levelNameText.text = levelName;
    }

    void Update()
    {
        // Nothing else hides it: it goes once the countdown is over.
        if (!bcGame.instance.IsLevelStatus(LevelStatus.COUNTDOWN))
        {
            gameObject.SetActive(false);
        }
    }
}
