// The start: builds the game's scenes in code, with the fields set as the editor would have set
// them, loads "StartMenu" and runs frames on the commands typed on standard input.
using System;
using System.Globalization;
using System.Linq;
using Facebook.Unity;
using Facebook.Unity.Example;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>A scene button: calls what its On Click list would call.</summary>
public class SceneButton : MonoBehaviour
{
    public Action OnClick;
}

public static class Program
{
    public static void Main()
    {
        Register();
        Engine.Load("StartMenu");
        string line;
        while ((line = Console.ReadLine()) != null) { Command(line); }
    }

    public static void Register()
    {
        FB.AppId = "1234567890";
        Engine.Scenes["StartMenu"] = StartMenu;
        Engine.Scenes["Scene1"] = Scene1;
        Engine.Scenes["FacebookExample"] = () =>
        {
            GameObject menus = Make("FacebookMenus", null);
            menus.AddComponent<AccessTokenMenu>();
            menus.AddComponent<AppEvents>();
            menus.AddComponent<AppLinks>();
        };
    }

    /// <summary>Runs one typed command; an unknown command or a bad value prints a one-line error.</summary>
    public static void Command(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : "";
        try
        {
            switch (words.FirstOrDefault())
            {
                case null: break;
                case "click": Click(arg); break;
                case "press": Engine.Run(() => Find(arg).GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData())); break;
                case "release": Engine.Run(() => Find(arg).GetComponent<IPointerUpHandler>().OnPointerUp(new PointerEventData())); break;
                case "wait": Engine.RunFor(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "load": Engine.Load(Engine.Scenes.ContainsKey(arg) ? arg : throw new ArgumentException("no scene " + arg)); break;
                case "show": Show(); break;
                case "slider":
                    string[] nameValue = arg.Split(' ');
                    Find(nameValue[0]).GetComponent<Slider>().value = float.Parse(nameValue.Last(), CultureInfo.InvariantCulture);
                    break;
                case "ad":
                    Advertisement.Ready = arg != "none";
                    Advertisement.NextResult = Advertisement.Ready ? Enum.Parse<ShowResult>(arg, true) : Advertisement.NextResult;
                    break;
                default: throw new ArgumentException("unknown command " + words[0]);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }
    }

    private static void Click(string name)
    {
        SceneButton button = Engine.Find(name)?.GetComponent<SceneButton>();
        if (button != null)
        {
            Engine.Run(button.OnClick);
            return;
        }
        // Else a label that a menu draws in OnGUI, clicked in the next frame.
        GUILayout.Clicked = name;
        Engine.Frame();
        if (GUILayout.Clicked != null)
        {
            GUILayout.Clicked = null;
            throw new ArgumentException("no button " + name);
        }
    }

    private static GameObject Find(string name) => Engine.Find(name) ?? throw new ArgumentException("no active object " + name);

    private static void Show()
    {
        // Barrels' arrows, effects and empty labels are left out.
        foreach (GameObject g in Engine.Objects.Where(g => g.activeInHierarchy && g.GetComponent<Image>() == null && g.GetComponent<ParticleSystem>() == null))
        {
            Text text = g.GetComponent<Text>();
            if (text == null) { Console.WriteLine(g.name + " " + g.transform.position); }
            else if (text.enabled && text.text != "") { Console.WriteLine(g.name + " \"" + text.text + "\""); }
        }
    }

    private static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    private static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component, new() => Make(name, parent, x, y).AddComponent<T>();

    private static void Button(string name, Transform parent, Action onClick) => Add<SceneButton>(name, parent).OnClick = onClick;

    private static GameObject MainCamera()
    {
        GameObject camera = Add<Camera>("Main Camera").gameObject;
        camera.AddComponent<AudioSource>();
        return camera;
    }

    private static void SocialButtons(Transform parent)
    {
        SocialMediaManager social = Add<SocialMediaManager>("SocialMediaManager");
        social.CallInit = parent == null;
        Button("Share", parent, social.FacebookShare);
        Button("Invite", parent, social.InviteFriends);
        Button("Tweet", parent, social.Tweet);
    }

    private static void StartMenu()
    {
        MainCamera();
        StartMenuManager menu = Add<StartMenuManager>("StartMenuManager");
        menu.gameObject.AddComponent<AudioSource>();
        menu.AudioMenu = Make("AudioMenu", null);
        menu.MusicVolSlider = Add<Slider>("MusicVolSlider", menu.AudioMenu.transform);
        menu.SoundFXVolSlider = Add<Slider>("SoundFXVolSlider", menu.AudioMenu.transform);
        Button("AudioBack", menu.AudioMenu.transform, menu.HideAudioMenu);
        menu.HelpMenu = Make("HelpMenu", null);
        Add<Text>("HelpText", menu.HelpMenu.transform).text = "Shoot the ball from barrel to barrel up to the goal";
        Button("HelpBack", menu.HelpMenu.transform, menu.HideHelpMenu);
        menu.HelpMenu.SetActive(false);
        Add<AdManager>("AdManager");
        Add<Image>("LoadingPanel").gameObject.AddComponent<LoadingPanel>();
        Button("Start", null, menu.StartGame);
        Button("Audio", null, menu.ShowAudioMenu);
        Button("Help", null, menu.ShowHelpMenu);
        SocialButtons(null);
    }

    private static void Scene1()
    {
        MainCamera().AddComponent<GameCameraHandle>();
        GameManager game = Add<GameManager>("GameManager");
        game.gameObject.AddComponent<AudioSource>();
        game.CatchAudioClip = new AudioClip("catch");
        game.ExplosionAudioClip = new AudioClip("explosion");
        game.TimerCountClip = new AudioClip("tick");
        game.Ball = Add<Ball>("Ball");
        game.Ball.gameObject.AddComponent<SphereCollider>();
        game.Ball.gameObject.AddComponent<MeshRenderer>();
        game.Ball.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        game.GameMenu = Make("GameMenu", null);
        Add<ShootButton>("Shoot", game.GameMenu.transform);
        Add<PressableButton>("CameraButton", game.GameMenu.transform).gameObject.AddComponent<CameraButton>();
        SocialButtons(game.GameMenu.transform);
        game.GameOverMenu = Make("GameOverMenu", null);
        Button("WatchAd", game.GameOverMenu.transform, Add<AdManager>("AdManager").ShowRewardedAd);
        game.GameOverMenu.SetActive(false);
        RotatingBackground background = Add<RotatingBackground>("Background");
        for (int i = 0; i < 3; i++) { background.Materials.Add(new Material { name = "Background" + i, color = new Color(0.5f, 0.5f, 0.5f) }); }

        // The first screen: up from the start, through a barrel that turns and fires by itself, to the goal.
        Transform a = System("SystemA", Direction.Left, game);
        Barrel(a, "Start", BarrelType.Start, BarrelMode.Normal, 0, -4, 0);
        Barrel(a, "Sin", BarrelType.Sin, BarrelMode.Normal, 0, 0, 180, 1.5f, 1f, 0, true);
        Barrel(a, "Goal", BarrelType.Goal, BarrelMode.Normal, 0, 4, 180, 0, 1f, 270);
        Transform group = Add<BarrelGroup>("BarrelGroup", a, 5, 0).transform;
        Barrel(group, "SlantRight", BarrelType.SlantRight, BarrelMode.Normal, -2, 0, 90, 0.5f);
        Barrel(group, "SlantLeft", BarrelType.SlantLeft, BarrelMode.Normal, 2, 0, 270, 0.5f);

        // The second screen: down past the death barrel into the timed barrel, which fires right to the goal.
        Transform b = System("SystemB", Direction.Up, game);
        Barrel(b, "Start", BarrelType.Start, BarrelMode.Normal, -6, 4, 90, 0, 1f, 180);
        Barrel(b, "Death", BarrelType.Cos, BarrelMode.Death, -6, 1, 0, 3f, 0.5f);
        Barrel(b, "Timed", BarrelType.Cos, BarrelMode.Timed, -6, -2, 0, 3f, 0.25f, 270).ArrowText.text = "3";
        Barrel(b, "Goal", BarrelType.Goal, BarrelMode.Normal, 0, -2, 90, 0, 1f, 180);
        Barrel(b, "CircleX", BarrelType.CircleX, BarrelMode.Normal, 5, 3, 0, 1f);
        Barrel(b, "CircleY", BarrelType.CircleY, BarrelMode.Normal, 5, -2, 0, 1f);
        Barrel(b, "CircleZ", BarrelType.CircleZ, BarrelMode.Normal, 3, 1, 0, 1f);
    }

    /// <summary>A template system: kept inactive, GameManager plays copies of it.</summary>
    private static Transform System(string name, Direction exitTo, GameManager game)
    {
        BarrelSystem system = Add<BarrelSystem>(name);
        system.ExitTo = exitTo;
        system.gameObject.SetActive(false);
        game.BarrelSystemTemplates.Add(system);
        return system.transform;
    }

    private static Barrel Barrel(Transform parent, string name, BarrelType type, BarrelMode mode, float x, float y, float z,
        float distance = 0, float speed = 1f, float rotationAfterCatch = -1, bool shootAfterRotate = false)
    {
        Barrel barrel = Add<Barrel>(name, parent, x, y);
        barrel.BarrelType = type;
        barrel.BarrelMode = mode;
        barrel.StartRotation = new Vector3(0, 0, z);
        barrel.Distance = distance;
        barrel.CounterMultiplier2 = speed;
        barrel.RotateZAfterCatch = rotationAfterCatch >= 0;
        barrel.RotationZAfterCatch = rotationAfterCatch;
        barrel.ShootAfterRotate = shootAfterRotate;
        barrel.gameObject.AddComponent<SphereCollider>();
        barrel.gameObject.AddComponent<MeshRenderer>();
        barrel.ArrowImage = Add<Image>("Arrow", barrel.transform);
        barrel.ArrowText = Add<Text>("Label", barrel.transform);
        barrel.ShootingEffect = Add<ParticleSystem>(name + " shot", barrel.transform);
        barrel.SparksEffect = Add<ParticleSystem>(name + " sparks", barrel.transform);
        barrel.ExplosionEffect = Add<ParticleSystem>(name + " explosion", barrel.transform);
        return barrel;
    }
}
