using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the game scene: lives, levels and game speed, the barrel systems that slide in one after
/// another, the shots, the sound effects and the game and game-over menus.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static bool GamePaused = false;
    public static float TimeBombClock = 0f;
    public static float MusicLevel = 1f;
    public static float SoundFXLevel = 1f;

    public List<BarrelSystem> BarrelSystemTemplates = new List<BarrelSystem>();
    public Ball Ball;
    public GameObject GameMenu;
    public GameObject GameOverMenu;
    public AudioClip CatchAudioClip;
    public AudioClip ExplosionAudioClip;
    public AudioClip TimerCountClip;
    public float SystemDestroyDelay = 3f;

    public int Level = 1;

    private int lives;
    private int nextTemplate = 0;
    private BarrelSystem currentSystem;
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        GamePaused = false;
        Camera.main.GetComponent<AudioSource>().volume = MusicLevel;
        audioSource.volume = SoundFXLevel;
        lives = Lives.ReadLives();
        Lives.WriteLives(lives);
        currentSystem = SpawnSystem();
        currentSystem.ForceSetPosition(Vector3.zero);
        PutBallInStartBarrel();
        CheckGameOver();
    }

    void Update()
    {
        if (!GamePaused)
        {
            TimeBombClock = Mathf.Max(0f, TimeBombClock - Time.deltaTime);
            // A ball that nobody holds and that has gone more than a screen away is lost.
            Vector3 pos = Ball.transform.position;
            if (Ball.Barrel == null && (Mathf.Abs(pos.x) > BarrelSystem.GridWidth || Mathf.Abs(pos.y) > BarrelSystem.GridHeight))
            {
                TakeLifeAndReset();
            }
        }
    }

    public float GetGameSpeed()
    {
        return 1f + (Level - 1) * 0.1f;
    }

    public void LevelUp()
    {
        Level++;
        currentSystem.SetSystemSpeed(GetGameSpeed());
    }

    public void Shoot()
    {
        currentSystem.Shoot();
    }

    /// <summary>
    /// Called by a Goal barrel's catch: the next system slides in from the side facing the old
    /// one's exit, and the old one slides out and is destroyed.
    /// </summary>
    public void NextSystem()
    {
        BarrelSystem oldSystem = currentSystem;
        currentSystem = SpawnSystem();
        currentSystem.EnterFrom = oldSystem.GetNextEnterFromDirection();
        currentSystem.Enter();
        oldSystem.Exit();
        oldSystem.DestroyAfterDelay(SystemDestroyDelay);
    }

    private BarrelSystem SpawnSystem()
    {
        BarrelSystem system = Instantiate(BarrelSystemTemplates[nextTemplate]);
        nextTemplate = (nextTemplate + 1) % BarrelSystemTemplates.Count;
        system.gameObject.SetActive(true);
        system.IsTemplate = false;
        // Its barrels stay still until the system has slid into place.
        system.Freeze();
        system.SetSystemSpeed(GetGameSpeed());
        return system;
    }

    private void PutBallInStartBarrel()
    {
        Ball.transform.SetParent(null);
        Ball.Velocity = Vector3.zero;
        // The Start barrel catches the ball at rest once they touch.
        Ball.transform.position = currentSystem.StartBarrel.transform.position;
    }

    public void TakeLifeAndReset()
    {
        lives--;
        Lives.WriteLives(lives);
        Debug.Log("Lives: " + lives);
        currentSystem.ResetBarrels();
        PutBallInStartBarrel();
        CheckGameOver();
    }

    private void CheckGameOver()
    {
        if (lives <= 0)
        {
            GameMenu.SetActive(false);
            GameOverMenu.SetActive(true);
            GamePaused = true;
        }
    }

    public void AddPaidLives(int count)
    {
        lives += count;
        Lives.WriteLives(lives);
        Debug.Log("Lives: " + lives);
    }

    public void HideGameOverMenu()
    {
        GameOverMenu.SetActive(false);
    }

    public void ShowGameMenu()
    {
        GameMenu.SetActive(true);
        GamePaused = false;
    }

    public void PlayCatchAudioClip()
    {
        audioSource.PlayOneShot(CatchAudioClip);
    }

    public void PlayExplosionAudioClip()
    {
        audioSource.PlayOneShot(ExplosionAudioClip);
    }

    public void PlayTimerCountClip()
    {
        audioSource.PlayOneShot(TimerCountClip);
    }
}
