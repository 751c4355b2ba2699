/*
 * Shows Unity Ads video placements and reacts to how they end. A default ad is requested half a
 * second after the loading panel starts fading in, while a rewarded ad is shown at once. Both go
 * through HandleShowResult, which grants three paid lives on a finished ad, swaps the game-over
 * menu for the game menu and logs an analytics event for each result. Whenever an ad cannot be
 * shown or has ended, loadGameIfStartScreen loads "Scene1" if a StartMenuManager exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Stops ShowDefaultAd from queuing a second delayed ShowAd. It is cleared when ShowAd gives up
    /// or when any ad result arrives.
    /// </summary>
    private bool showingDefaultAd = false;
    public LoadingPanel loadingPanel;

    private void Awake()
    {
        loadingPanel = FindObjectOfType<LoadingPanel>();
    }

    public void ShowDefaultAd()
    {
        if(!showingDefaultAd)
        {
            if(loadingPanel != null)
            {
                loadingPanel.FadeIn();
            }
            showingDefaultAd = true;
            // The delay lets the panel fade in first. "ShowAd" is looked up by name, so renaming
            // that method silently breaks this call.
            Invoke("ShowAd", 0.5f);
        }
    }

    private void ShowAd()
    {
        // Skips the ad when the placement is not ready or no lives file exists yet. The nested
        // check below picks which analytics event explains the skip.
        if (!Advertisement.IsReady("video") || !Lives.DoesLivesFileExist())
        {
            Debug.Log(string.Format("Ads not ready for default placement '{0}'", "video"));
            loadGameIfStartScreen();
            showingDefaultAd = false;
            if(!Lives.DoesLivesFileExist())
            {
                Analytics.CustomEvent("ad_skip_first_time");
            }
            else
            {
                Analytics.CustomEvent("ad_not_ready");
            }
            return;
        }
        // Assumes the main camera carries an AudioSource.
        Camera.main.GetComponent<AudioSource>().Stop();
        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show("video", options);
        Analytics.CustomEvent("default_ad_show");
    }

    public void ShowRewardedAd()
    {
        if (!Advertisement.IsReady("rewardedVideo"))
        {
            Debug.Log(string.Format("Ads not ready for placement '{0}'", "rewardedVideo"));
            loadGameIfStartScreen();
            return;
        }

        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show("rewardedVideo", options);
        Analytics.CustomEvent("rewarded_ad_show");
    }

    private void HandleShowResult(ShowResult result)
    {
        // Rewarded ads share this callback, so the flag is cleared for them too.
        showingDefaultAd = false;
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                GameManager gameManager = FindObjectOfType<GameManager>();
                if (gameManager != null)
                {
                    gameManager.AddPaidLives(3);
                    gameManager.HideGameOverMenu();
                    gameManager.ShowGameMenu();
                }
                Analytics.CustomEvent("ad_success");
                break;
            case ShowResult.Skipped:
                Analytics.CustomEvent("ad_skip");
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Analytics.CustomEvent("ad_fail");
                Debug.LogError("The ad failed to be shown.");
                break;
        }
        // Runs for every result, skipped and failed included.
        loadGameIfStartScreen();
    }

    private void loadGameIfStartScreen()
    {
        var startMenuManager = FindObjectOfType<StartMenuManager>();
        if (startMenuManager != null)
        {
            SceneManager.LoadScene("Scene1");
        }
    }
}
