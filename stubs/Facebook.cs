// Stand-in for the Facebook SDK for Unity and the SDK example's scaffolding (MenuBase, LogView,
// Constants): nothing goes over the network. Each call prints what it was asked and answers its
// callback with a result built from that request, or with an error before FB.Init.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public class Result
    {
        public string RawResult;
    }

    public static class AppEventName
    {
        public const string UnlockedAchievement = "fb_mobile_achievement_unlocked";
    }

    public static class AppEventParameterName
    {
        public const string Description = "fb_description";
    }

    public static class FB
    {
        public static bool IsInitialized;
        /// <summary>The app's id, from the SDK's settings (the example sets it).</summary>
        public static string AppId = "";

        public static void Init()
        {
            IsInitialized = true;
            Debug.Log("[facebook] initialized app " + AppId);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Answer("LogAppEvent " + logEvent + " " + string.Join(", ", (parameters ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + p.Value)), null);

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, Action<Result> callback) =>
            Answer("ShareLink " + contentURL + " '" + contentTitle + "' '" + contentDescription + "'", callback);

        public static void GetAppLink(Action<Result> callback) => Answer("GetAppLink " + AppId, callback);

        private static void Answer(string request, Action<Result> callback)
        {
            Debug.Log("[facebook] " + request);
            string raw = IsInitialized ? "{\"request\": \"" + request + "\"}" : "{\"error\": \"FB.Init() has not been called: " + request + "\"}";
            callback?.Invoke(new Result { RawResult = raw });
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, Action<Result> callback) =>
                Answer("AppInvite " + appLinkUrl + " " + previewImageUrl, callback);

            public static void RefreshCurrentAccessToken(Action<Result> callback) => Answer("RefreshCurrentAccessToken", callback);

            public static void FetchDeferredAppLinkData(Action<Result> callback) => Answer("FetchDeferredAppLinkData", callback);
        }
    }
}

namespace Facebook.Unity.Example
{
    public abstract class MenuBase : MonoBehaviour
    {
        protected string Status { get; set; }

        protected abstract void GetGui();

        protected bool Button(string label) => GUILayout.Button(label);

        protected void HandleResult(Result result) => LogView.AddLog(result.RawResult);

        private void OnGUI()
        {
            GetGui();
            if (Status != null) { Debug.Log("[status] " + Status); Status = null; }
        }
    }

    public static class LogView
    {
        public static void AddLog(string log) => Debug.Log("[log] " + log);
    }

    public static class Constants
    {
        public static bool IsMobile => Application.isMobilePlatform;
    }
}
