// Stand-in for TwitterKit for Unity: nothing goes over the network. A login succeeds after Init
// and keeps the session; before Init it fails with an ApiError. Compose prints the tweet.
using System;
using UnityEngine;

namespace TwitterKit.Unity
{
    public class TwitterSession
    {
        public string userName;
    }

    public class ApiError
    {
        public int code;
        public string message;
    }

    public static class Twitter
    {
        public static bool Initialized;
        public static TwitterSession Session;

        public static void Init()
        {
            Initialized = true;
            Debug.Log("[twitter] initialized");
        }

        public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
        {
            if (!Initialized)
            {
                failureCallback(new ApiError { code = 401, message = "Twitter.Init() has not been called" });
                return;
            }
            Session = new TwitterSession { userName = "player" };
            Debug.Log("[twitter] logged in as " + Session.userName);
            successCallback(Session);
        }

        public static void Compose(TwitterSession session, string imageUri, string text, string[] hashtags) =>
            Debug.Log("[twitter] " + session.userName + " tweets '" + text + " " + string.Join(" ", hashtags) + "' with " + imageUri);
    }
}
