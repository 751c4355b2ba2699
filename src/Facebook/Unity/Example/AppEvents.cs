/*
 * Example menu with one button that sets the status text, logs an unlocked-achievement app event
 * to Facebook with a description parameter, and adds a log line naming the analytics page for this
 * app's id.
 */
namespace Facebook.Unity.Example
{
    using System.Collections.Generic;
    using UnityEngine;

    internal class AppEvents : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Log FB App Event"))
            {
                this.Status = "Logged FB.AppEvent";
                FB.LogAppEvent(
                    AppEventName.UnlockedAchievement,
                    parameters: new Dictionary<string, object>()
                    {
                        { AppEventParameterName.Description, "Clicked 'Log AppEvent' button" }
                    });

                LogView.AddLog(
                    "You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
            }
        }
    }
}
