/*
 * Runs the start menu: toggles the audio and help panels, routes the start button through an ad
 * when an AdManager exists, and ties the two volume sliders to the audio sources and GameManager's
 * stored levels. Awake caches both audio sources, Start copies the stored levels into the sliders,
 * and Update then pushes the slider values back out every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartMenuManager : MonoBehaviour {

    public GameObject AudioMenu;
    public GameObject HelpMenu;

    public Slider MusicVolSlider;
    public Slider SoundFXVolSlider;

    [HideInInspector]
    public AudioSource AudioSource;

    AudioSource cameraAudioSource;
    
    // Use this for initialization
    void Awake() {
        AudioSource = GetComponent<AudioSource>();
        cameraAudioSource = Camera.main.GetComponent<AudioSource>();
    }

    void Start () {
        AudioMenu.SetActive(false);

        // Seeding the sliders here stops Update's first pass from overwriting the stored levels
        // with the sliders' default values.
        MusicVolSlider.value = GameManager.MusicLevel;
        SoundFXVolSlider.value = GameManager.SoundFXLevel;
	}
	
	// Update is called once per frame
	void Update () {
        float sliderVal = MusicVolSlider.value;
        cameraAudioSource.volume = sliderVal;
        GameManager.MusicLevel = sliderVal;
        
        sliderVal = SoundFXVolSlider.value;
        AudioSource.volume = sliderVal;
        GameManager.SoundFXLevel = sliderVal;
    }

    public void StartGame()
    {
        AdManager adManager = FindObjectOfType<AdManager>();
        if (adManager != null)
        {
            adManager.ShowDefaultAd();
        } else
        {
            SceneManager.LoadScene("Scene1");
        }
    }

    public void ShowAudioMenu()
    {
        AudioMenu.SetActive(true);
    }

    public void HideAudioMenu()
    {
        AudioMenu.SetActive(false);
    }
    
    public void ShowHelpMenu()
    {
        HelpMenu.SetActive(true);
    }

    public void HideHelpMenu()
    {
        HelpMenu.SetActive(false);
    }
}
