/*
 * Exposes Facebook invite and share actions and a Twitter compose flow as public methods,
 * recording a Unity Analytics custom event at each step. When CallInit is set, Start schedules
 * Facebook and Twitter SDK setup after short delays, and the Facebook methods also initialise on
 * demand. The Twitter path runs Tweet, then StartTwitterLogin, which reuses an existing session or
 * logs in, then LoginComplete and StartComposer.
 */
using UnityEngine;
using Facebook.Unity;
using System;
using TwitterKit.Unity;

public class SocialMediaManager : MonoBehaviour {
    public bool CallInit;

    const string SHARE_MESSAGE = "Check out this awesome game!";
    const string APP_NAME = "Blast 2";

    // Use this for initialization
    void Start () {
        if (CallInit)
        {
            // Invoke looks these methods up by name, so the strings must match InitFacebook and
            // InitTwitter exactly.
            Invoke("InitFacebook", 0.75f);
            Invoke("InitTwitter", 1f);
        }
	}

    void InitFacebook()
    {
        FB.Init();
    }

    void InitTwitter()
    {
        Twitter.Init();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void InviteFriends()
    {
        if (!FB.IsInitialized)
        {
            FB.Init();
        }

        UnityEngine.Analytics.Analytics.CustomEvent("facebook_invite_click");

        FB.Mobile.AppInvite(
                new Uri("https://invite.example/APP_LINK_ID"),
                new Uri("https://images.example/preview.png"),
                result =>
                {
                    // The completion event is recorded whatever the result holds; the raw result
                    // is only written to the log.
                    UnityEngine.Analytics.Analytics.CustomEvent("facebook_invite_complete");
                    Debug.Log(result.RawResult);
                }
            );
    }

    public void FacebookShare()
    {
        if (!FB.IsInitialized)
        {
            FB.Init();
        }
        UnityEngine.Analytics.Analytics.CustomEvent("facebook_share_click");
        GameManager gameManager = FindObjectOfType<GameManager>();

        string caption = gameManager != null ? "I just made it to level " + gameManager.Level + "!" : SHARE_MESSAGE;

        FB.ShareLink(
            new Uri("https://page.example/game/"),
            APP_NAME,
            caption,
            null,
            result =>
            {
                UnityEngine.Analytics.Analytics.CustomEvent("facebook_share_complete");
                Debug.Log(result.RawResult);
            });
    }

    public void Tweet()
    {
        UnityEngine.Analytics.Analytics.CustomEvent("twitter_click");
        StartTwitterLogin();
    }

    public void StartTwitterLogin()
    {
        TwitterSession session = Twitter.Session;
        // A null session means nobody is signed in, so the login callbacks carry the flow on;
        // otherwise the composer opens straight away.
        if ( session == null)
        {
            Twitter.LogIn(LoginComplete, LoginFailure);
        }
        else
        {
            LoginComplete(session);
        }      
    }

    // Called when the user has logged in successfully
    public void LoginComplete(TwitterSession session)
    {
        UnityEngine.Analytics.Analytics.CustomEvent("twitter_login_complete");
        StartComposer(session, "https://images.example/preview.png");
    }

    // Called when there is an error while logging in
    public void LoginFailure(ApiError error)
    {
        // The error code is appended to the event name, so each code is counted as a separate
        // event before the method logs and throws.
        UnityEngine.Analytics.Analytics.CustomEvent("twitter_login_failure_" + error.code);
        Debug.Log("code=" + error.code + " msg=" + error.message);
        throw new Exception("code=" + error.code + " msg=" + error.message);
    }

    /// <summary>
    /// Starts the twitter composer.
    /// </summary>
    public void StartComposer(TwitterSession session, string imageUri)
    {
        UnityEngine.Analytics.Analytics.CustomEvent("twitter_composer_start");
        Twitter.Compose(session,
            imageUri,
            SHARE_MESSAGE,
            new string[] { "#Blast2" });
    }
}
