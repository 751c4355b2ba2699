/*
 * Drives the game's scenes by sending text commands to Program.Command and stepping the engine,
 * then checks found objects and the console output captured in a StringWriter. Each test starts
 * with a fresh temporary data directory and with the shared statics reset: audio levels, time-bomb
 * clock, mobile flag and the Facebook and Twitter SDK flags. It registers the commands and sets a
 * finished ad result before the test body runs. WaitUntil polls frame by frame for state changes.
 * Dispose removes the data directory so saved lives never carry from one test to the next.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using TwitterKit.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the example's scenes through its typed commands, from a freshly loaded scene.</summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Receives everything the game writes to the console, where assertions look for tagged lines
    /// such as "[analytics]" or "[sound]".
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        Console.SetOut(output);
        // A new GUID directory per test means no lives file exists at the start, which is what the
        // first-launch test relies on.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Application.isMobilePlatform = true;
        GameManager.TimeBombClock = 0;
        GameManager.MusicLevel = GameManager.SoundFXLevel = 1;
        FB.IsInitialized = Twitter.Initialized = false;
        Twitter.Session = null;
        Program.Register();
        // Gives every test a finished ad result before any scene loads; tests needing another
        // outcome send their own ad command later.
        Do("ad finished");
    }

    public void Dispose()
    {
        // The existence check covers tests that never wrote anything to the data directory; the
        // delete is recursive.
        if (Directory.Exists(Application.persistentDataPath)) { Directory.Delete(Application.persistentDataPath, true); }
    }

    /// <summary>
    /// The whole log from construction onward, so Contains finds events from any earlier step of
    /// the test.
    /// </summary>
    private string Log => output.ToString();

    private static void Do(params string[] commands)
    {
        foreach (string command in commands) { Program.Command(command); }
    }

    /// <summary>
    /// The null-conditional returns null when no object has that name, instead of throwing; the
    /// class constraint lets T be any component type, such as Transform or Image.
    /// </summary>
    private static T Get<T>(string name) where T : class => Engine.Find(name)?.GetComponent<T>();

    /// <summary>
    /// Looked up on every access, so it still finds the ball after a scene load replaces it.
    /// </summary>
    private static Ball Ball => Get<Ball>("Ball");

    private static void WaitUntil(Func<bool> condition)
    {
        // Steps at most 1200 frames, then asserts the condition once more so that a timeout fails
        // the test.
        for (int frame = 0; frame < 1200 && !condition(); frame++) { Engine.Frame(); }
        Assert.True(condition());
    }

    /// <summary>Shoots through the first screen; the second (Start, Death, Timed, Goal) is in place when it returns.</summary>
    private static void PlayToSystemB() => Do("load Scene1", "wait 0.5", "press Shoot", "wait 5");

    /// <summary>
    /// Unlike Get, this throws if the object is missing.
    /// </summary>
    private static float X(string name) => Engine.Find(name).transform.position.x;

    [Fact]
    public void StartGameOnFirstLaunchSkipsTheAd()
    {
        // At 0.4 s the loading panel is fully opaque; 0.2 s later the game scene is loaded without
        // any ad being shown.
        Do("load StartMenu", "click Start", "wait 0.4");
        Assert.Equal(1f, Get<Image>("LoadingPanel").color.a);
        Do("wait 0.2");
        Assert.Contains("[analytics] ad_skip_first_time", Log);
        Assert.NotNull(Engine.Find("GameManager"));
    }

    [Theory]
    [InlineData("finished", "ad_success")]
    [InlineData("skipped", "ad_skip")]
    [InlineData("failed", "ad_fail")]
    [InlineData("none", "ad_not_ready")]
    public void StartGameShowsTheAdThenLoadsTheGame(string ad, string analyticsEvent)
    {
        // With a lives file already saved, Start takes the ad path instead of the first-launch
        // skip tested above.
        Lives.WriteLives(3);
        Do("load StartMenu", "ad " + ad, "click Start", "wait 0.6");
        Assert.Contains("[analytics] " + analyticsEvent, Log);
        // Music on the camera stops only when an ad actually plays; with no ad ready, nothing
        // stops.
        Assert.Equal(ad != "none", Log.Contains("[sound] Main Camera stops"));
        Assert.NotNull(Engine.Find("GameManager"));
    }

    [Fact]
    public void StartGameWithoutAnAdManagerLoadsTheGameAtOnce()
    {
        Do("load StartMenu");
        // Object.Destroy takes effect at the end of the frame, so the 0.1 s wait lets the manager
        // vanish before Start is clicked.
        UnityEngine.Object.Destroy(Engine.Find("AdManager"));
        Do("wait 0.1", "click Start", "wait 0.02");
        Assert.NotNull(Engine.Find("GameManager"));
    }

    [Fact]
    public void AudioMenuSlidersSetTheLevelsThatTheGamePlaysAt()
    {
        Do("load StartMenu", "wait 0.1");
        Assert.Null(Engine.Find("AudioMenu"));
        Do("click Audio", "slider MusicVolSlider 0.25", "slider SoundFXVolSlider 0.5", "wait 0.1");
        // The sound-effects slider shows up as the volume of the StartMenuManager's audio source.
        Assert.Equal(0.25f, Get<AudioSource>("Main Camera").volume);
        Assert.Equal(0.5f, Get<AudioSource>("StartMenuManager").volume);
        Do("click AudioBack");
        Assert.Null(Engine.Find("AudioMenu"));
        // The levels are static on GameManager, so they carry over the scene load and also set the
        // catch sound's volume, logged to two decimals.
        Do("load Scene1", "wait 0.1");
        Assert.Equal(0.25f, Get<AudioSource>("Main Camera").volume);
        Assert.Contains("[sound] catch at volume 0.50", Log);
    }

    [Fact]
    public void HelpMenuShowsAndHides()
    {
        Do("load StartMenu", "click Help");
        Assert.NotNull(Engine.Find("HelpText"));
        Do("click HelpBack");
        Assert.Null(Engine.Find("HelpText"));
    }

    [Theory]
    [InlineData("finished", "Lives: 3")]
    [InlineData("skipped", "ad_skip")]
    [InlineData("failed", "ERROR: The ad failed to be shown.")]
    [InlineData("none", "Ads not ready for placement 'rewardedVideo'")]
    public void RewardedAdGivesLivesOnlyWhenWatched(string ad, string expected)
    {
        // With zero lives the game starts paused and offers WatchAd; only a finished ad restores
        // Shoot and unpauses.
        Lives.WriteLives(0);
        Do("load Scene1", "wait 0.1", "ad " + ad, "click WatchAd", "wait 0.1");
        Assert.Contains(expected, Log);
        // Comparing each condition with ad == "finished" covers the rewarded and unrewarded
        // branches in one assertion.
        Assert.Equal(ad == "finished", Engine.Find("WatchAd") == null);
        Assert.Equal(ad == "finished", Engine.Find("Shoot") != null);
        Assert.Equal(ad != "finished", GameManager.GamePaused);
    }

    [Fact]
    public void ShootFiresAlongTheBarrelsUpAxisOnlyOnItsTargetAngle()
    {
        Do("load Scene1", "wait 0.5", "press Shoot", "wait 0.05");
        // Straight after the press the ball belongs to no barrel and flies straight up.
        Assert.Null(Ball.Barrel);
        Assert.Equal(new Vector3(0, 14, 0), Ball.Velocity);
        WaitUntil(() => Ball.Barrel != null);
        // The Sin barrel still turns from 180 to 0 degrees: the shoot button does nothing yet.
        Do("wait 0.1", "press Shoot", "wait 0.05");
        // A press during the turn leaves the ball in Sin.
        Assert.Equal("Sin", Ball.Barrel.name);
    }

    [Fact]
    public void CatchSquashesTurnsAndFiresAfterTheTurn()
    {
        Do("load Scene1", "wait 0.5", "press Shoot");
        WaitUntil(() => Ball.Barrel != null);
        Barrel sin = Ball.Barrel;
        Assert.Equal("Sin", sin.name);
        Do("wait 0.05");
        // The barrel squashes on the catch: its y scale is below 1 within 0.05 s.
        Assert.True(sin.transform.localScale.y < 1f);
        WaitUntil(() => Ball.Barrel == null);
        // Sin fires only once it has turned to exactly 0 degrees; the log holds two catch sounds
        // by then.
        Assert.Equal(0f, sin.transform.localRotation.eulerAngles.z);
        Assert.Equal(2, Log.Split("[sound] catch").Length - 1);
    }

    private static void AssertPath(string name, float x, float y, Func<Vector3, bool> onPath)
    {
        // The barrel must have moved more than 0.01 from its rest point and lie on its path, so a
        // barrel that never moves also fails.
        Vector3 d = Engine.Find(name).transform.localPosition - new Vector3(x, y, 0);
        Assert.True(d.magnitude > 0.01f && onPath(d), name + " moved by " + d);
    }

    [Fact]
    public void BarrelsFollowTheirPaths()
    {
        Do("load Scene1", "wait 0.5");
        AssertPath("Sin", 0, 0, d => d.x == 0 && d.z == 0);
        // Equal x and y offsets keep SlantRight on a 45-degree diagonal; SlantLeft uses opposite
        // signs.
        AssertPath("SlantRight", -2, 0, d => Math.Abs(d.x - d.y) < 1e-5f);
        AssertPath("SlantLeft", 2, 0, d => Math.Abs(d.x + d.y) < 1e-5f);
        PlayToSystemB();
        AssertPath("Death", -6, 1, d => d.y == 0 && d.z == 0);
        AssertPath("CircleX", 5, 3, d => Math.Abs(d.magnitude - 1) < 1e-5f && d.z == 0);
        // An ellipse in the x-z plane with semi-axes 1 and 1.25: the offset (0, 0, 1.25) gives 0 +
        // 1.5625 / 1.5625 - 1 = 0.
        AssertPath("CircleY", 5, -2, d => d.y == 0 && Math.Abs(d.x * d.x + d.z * d.z / 1.5625f - 1) < 1e-5f);
        AssertPath("CircleZ", 3, 1, d => d.x == 0 && Math.Abs(d.y * d.y + d.z * d.z / 1.5625f - 1) < 1e-5f);
    }

    [Fact]
    public void TimeBombSlowsBarrelsAndGroupsTenfoldAndPauseStopsThem()
    {
        Do("load Scene1", "wait 0.5");
        GameManager.TimeBombClock = 10;
        // Recovers Sin's phase from its height, taking 1.5 as the amplitude; Asin is only valid
        // between -90 and 90 degrees, which the short window stays within.
        Func<double> phase = () => Math.Asin(Engine.Find("Sin").transform.localPosition.y / 1.5);
        Func<double> turn = () => Engine.Find("BarrelGroup").transform.localRotation.eulerAngles.z;
        Do("wait 0.1");
        double p = phase(), t = turn();
        Do("wait 0.5");
        // Slowed, Sin advances 0.05 rad and the group turns 1 degree in 0.5 s. At ten times that
        // rate this is 1 rad/s and 20 degrees/s.
        Assert.Equal(p + 0.05, phase(), 0.001);
        Assert.Equal(t + 1, turn(), 0.01);
        GameManager.GamePaused = true;
        p = phase();
        t = turn();
        Do("wait 0.5");
        // Exact equality, with no tolerance: pausing freezes both motions completely.
        Assert.Equal(p, phase());
        Assert.Equal(t, turn());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TimedBarrelCountsDownFiresAndTheNextSystemEntersFromBelow(bool label)
    {
        PlayToSystemB();
        // A missing label checks that the countdown and firing still work without ArrowText.
        if (!label) { Get<Barrel>("Timed").ArrowText = null; }
        // Timed must be lined up at x ≈ -6 while Death is over 2 units away, so the shot lands in
        // Timed.
        WaitUntil(() => Math.Abs(X("Timed") + 6) < 0.1f && Math.Abs(X("Death") + 6) > 2);
        Do("press Shoot");
        WaitUntil(() => Ball.Barrel?.name == "Timed");
        Barrel timed = Ball.Barrel;
        // Each count is checked halfway through a one-second step, while the ball is still held.
        foreach (string count in new[] { "3", "2", "1" })
        {
            Do("wait 0.5");
            Assert.Equal(label ? count : null, timed.ArrowText?.text);
            Assert.Same(timed, Ball.Barrel);
            Do("wait 0.5");
        }
        Do("wait 0.1");
        Assert.Null(Ball.Barrel);
        // One tick per count, three in all.
        Assert.Equal(3, Log.Split("[sound] tick").Length - 1);
        WaitUntil(() => Engine.Find("SystemA(Clone)") != null);
        Do("wait 0.1");
        // The next system enters below while the old one rises above.
        Assert.True(Engine.Find("SystemA(Clone)").transform.position.y < 0 && Engine.Find("SystemB(Clone)").transform.position.y > 0);
        // The ball falls past the new system's Goal and Sin barrels, which face away from it, into its Start barrel.
        WaitUntil(() => Ball.Barrel == null);
        // Scene1's Goal raises Level to 2; leaving this second system through Timed brings it to
        // 3.
        Assert.Equal(3, Get<GameManager>("GameManager").Level);
        WaitUntil(() => Ball.Barrel != null);
        Assert.Equal("Start", Ball.Barrel.name);
    }

    [Fact]
    public void DeathBarrelExplodesTakesALifeAndPutsTheBallBack()
    {
        PlayToSystemB();
        // Waits until Death is lined up with the ball's shot.
        WaitUntil(() => Math.Abs(X("Death") + 6) < 0.1f);
        Do("press Shoot", "wait 0.5");
        Assert.Contains("[sound] explosion", Log);
        Assert.Contains("[effect] Death explosion", Log);
        // The exploded barrel's collider is off, so it cannot catch again.
        Assert.False(Get<Collider>("Death").enabled);
        // No lives file was written, so the drop to 2 shows play began at 3 lives.
        Assert.Equal(2, Lives.ReadLives());
        Assert.Equal("Start", Ball.Barrel.name);
        // The ball is put back exactly on the Start barrel's position.
        Assert.Equal(Ball.Barrel.transform.position, Ball.transform.position);
    }

    [Fact]
    public void LostBallCostsALifeFromTheLivesFileAndAtZeroTheGameIsOver()
    {
        Lives.WriteLives(1);
        PlayToSystemB();
        // Shooting at once misses every barrel; the lost ball takes the last life.
        Do("press Shoot", "wait 1.5");
        Assert.Equal(0, Lives.ReadLives());
        Assert.Equal("Start", Ball.Barrel.name);
        Assert.Null(Engine.Find("Shoot"));
        Assert.NotNull(Engine.Find("WatchAd"));
        Assert.True(GameManager.GamePaused);
    }

    [Theory]
    [InlineData(270f)]
    [InlineData(-90f)]
    public void GoalBringsTheNextSystemFromTheRightAndLevelsUp(float goalTurn)
    {
        Do("load Scene1", "wait 0.5");
        // 270 and -90 describe the same final angle; both must send the ball toward the next
        // system.
        Get<Barrel>("Goal").RotationZAfterCatch = goalTurn;
        Do("press Shoot");
        WaitUntil(() => Engine.Find("SystemB(Clone)") != null);
        Do("wait 0.1");
        // The new system comes in from the right while the old one leaves to the left.
        Assert.True(X("SystemB(Clone)") > 0 && X("SystemA(Clone)") < 0);
        // The new system's barrels stay still until it is in place.
        Assert.Equal(X("SystemB(Clone)") - 6, X("Death"), 1e-4f);
        GameManager game = Get<GameManager>("GameManager");
        // Level stays 1 while the systems move and becomes 2 once the new one is in place.
        Assert.Equal(1, game.Level);
        WaitUntil(() => game.Level == 2);
        // The ball still travels along +x at the speed the Start shot had upward.
        Assert.Equal(new Vector3(14, 0, 0), Ball.Velocity);
        Assert.Equal(1.1f, Get<Barrel>("Timed").CounterMultiplier, 1e-5f);
        Do("wait 3.5");
        Assert.Null(Engine.Find("SystemA(Clone)"));
        // After the move the new system sits at x = 0 and the old one is destroyed.
        Assert.Equal(0f, X("SystemB(Clone)"));
        Assert.Equal("Start", Ball.Barrel.name);
    }

    [Fact]
    public void CameraButtonTiltsTheCameraWhileHeld()
    {
        Do("load Scene1", "press CameraButton", "wait 0.5");
        Transform camera = Get<Transform>("Main Camera");
        // Holding the button tilts the camera to 90 degrees; releasing it returns it to under 1
        // degree within a second.
        Assert.Equal(90f, camera.localRotation.eulerAngles.x);
        Do("release CameraButton", "wait 1");
        Assert.True(camera.localRotation.eulerAngles.x < 1f);
    }

    [Fact]
    public void BackgroundSpinsAndFadesToNewColoursButNotWhilePaused()
    {
        Do("load Scene1", "wait 0.1");
        RotatingBackground background = Get<RotatingBackground>("Background");
        Color color = background.Materials[0].color;
        Do("wait 6");
        Assert.NotEqual(color, background.Materials[0].color);
        Assert.NotEqual(0f, background.transform.localRotation.eulerAngles.y);
        // The camera background follows the fog colour.
        Assert.Equal(RenderSettings.fogColor, Camera.main.backgroundColor);
        GameManager.GamePaused = true;
        color = background.Materials[0].color;
        Quaternion rotation = background.transform.localRotation;
        Do("wait 6");
        Assert.Equal(color, background.Materials[0].color);
        // Euler angles are compared rather than the quaternions themselves.
        Assert.Equal(rotation.eulerAngles, background.transform.localRotation.eulerAngles);
    }

    [Fact]
    public void SocialMediaManagerStartsFacebookThenTwitter()
    {
        // Facebook starts between 0.7 and 0.8 s, and Twitter within 0.25 s after that.
        Do("load StartMenu", "wait 0.7");
        Assert.False(FB.IsInitialized);
        Do("wait 0.1");
        Assert.True(FB.IsInitialized);
        Assert.False(Twitter.Initialized);
        Do("wait 0.25");
        Assert.True(Twitter.Initialized);
    }

    [Fact]
    public void FacebookShareCaptionsTheLevelInTheGame()
    {
        // Share initializes Facebook itself if needed; in game the caption names the level, while
        // the start menu uses a general caption.
        Do("load Scene1", "wait 0.1", "click Share");
        Assert.True(FB.IsInitialized);
        Assert.Contains("'I just made it to level 1!'", Log);
        Assert.Contains("[analytics] facebook_share_complete", Log);
        Do("load StartMenu", "click Share");
        Assert.Contains("'Check out this awesome game!'", Log);
    }

    [Fact]
    public void FacebookInviteSendsTheAppLink()
    {
        Do("load StartMenu", "click Invite");
        // The invite carries the configured app link and preview image.
        Assert.Contains("[facebook] AppInvite https://invite.example/APP_LINK_ID https://images.example/preview.png", Log);
        Assert.Contains("[analytics] facebook_invite_complete", Log);
    }

    [Fact]
    public void TweetLogsInFirstThenComposes()
    {
        // The 1.1 s wait lets both SDKs start, so login succeeds before the composer opens.
        Do("load StartMenu", "wait 1.1", "click Tweet");
        Assert.Contains("[analytics] twitter_login_complete", Log);
        Assert.Contains("[twitter] player tweets 'Check out this awesome game! #", Log);
        Assert.Contains("' with https://images.example/preview.png", Log);
    }

    [Fact]
    public void TwitterLoginFailureIsCountedLoggedAndThrown()
    {
        // Clicking at once, with none of the previous test's wait, fails login with code 401; the
        // composer never starts.
        Do("load StartMenu", "click Tweet", "wait 0.1");
        Assert.Contains("[analytics] twitter_login_failure_401", Log);
        Assert.Contains("ERROR: Exception: code=401", Log);
        Assert.DoesNotContain("twitter_composer_start", Log);
    }

    [Fact]
    public void FacebookExampleRefreshesTheAccessToken()
    {
        Do("load FacebookExample", "click Refresh Access Token");
        // Without FB.Init, the refresh returns an error that is logged as JSON.
        Assert.Contains("[log] {\"error\": \"FB.Init() has not been called: RefreshCurrentAccessToken\"}", Log);
    }

    [Fact]
    public void FacebookExampleLogsAnAppEvent()
    {
        // Calling FB.Init directly lets the example's calls go through.
        FB.Init();
        Do("load FacebookExample", "click Log FB App Event");
        Assert.Contains("[facebook] LogAppEvent fb_mobile_achievement_unlocked fb_description=Clicked 'Log AppEvent' button", Log);
        Assert.Contains("[status] Logged FB.AppEvent", Log);
        Assert.Contains("[log] You may see results showing up at https://www.facebook.com/analytics/1234567890", Log);
    }

    [Fact]
    public void FacebookExampleGetsAppLinksAndDeferredOnesOnlyOnAPhone()
    {
        FB.Init();
        Do("load FacebookExample", "click Get App Link", "click Fetch Deferred App Link");
        Assert.Contains("[log] {\"request\": \"GetAppLink 1234567890\"}", Log);
        Assert.Contains("[log] {\"request\": \"FetchDeferredAppLinkData\"}", Log);
        // Off a phone the deferred app link button is not drawn, so clicking it reports that there
        // is no such button.
        Application.isMobilePlatform = false;
        Do("click Fetch Deferred App Link");
        Assert.Contains("error: no button Fetch Deferred App Link", Log);
    }
}
