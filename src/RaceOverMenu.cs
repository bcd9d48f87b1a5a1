using UnityEngine;
using UnityEngine.UI;
using TMPro;

// Result screen of a level: the fail screen (percent reached) or the finish screen (text and
// stars), both with "new best". The scene wires the buttons to InGameMenus' race-over handlers.
public class RaceOverMenu : MonoBehaviour
{
    public GameObject failPanel;
    public TMP_Text percentText;

    public GameObject finishPanel;
    public TMP_Text finishText;
    public GameObject[] stars;

    public GameObject newBest;

    public Button retryButton;
    public Button homeButton;
    public Button nextButton;

    public void ShowRaceFailedGUI(int percent, bool showNewBest)
    {
        Show(false, showNewBest);
        percentText.text = percent + "%";
        // The fail screen restarts by itself; its buttons only appear when an ad stops that.
        SetButtons(false, false);
    }

    public void ShowRaceFinishedGUI(string text, bool showNewBest, int numStars)
    {
        Show(true, showNewBest);
        finishText.text = text;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < numStars);
        }
        SetButtons(true, true);
    }

    public void ShowButtons()
    {
        SetButtons(true, false);
    }

    public bool IsShowing()
    {
        return gameObject.activeSelf;
    }

    public void Hide()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    void Show(bool finished, bool showNewBest)
    {
        gameObject.SetActive(true);
        failPanel.SetActive(!finished);
        finishPanel.SetActive(finished);
        newBest.SetActive(showNewBest);
    }

    void SetButtons(bool show, bool showNext)
    {
        retryButton.gameObject.SetActive(show);
        homeButton.gameObject.SetActive(show);
        nextButton.gameObject.SetActive(showNext);
    }
}
