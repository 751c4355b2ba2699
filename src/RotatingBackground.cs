/*
 * Spins the object about its vertical axis and fades each listed material, plus the fog and camera
 * background colour, toward random target colours. Start records the current colours and calls
 * SwitchColors, which picks new targets and reschedules itself every SwitchColorInterval seconds.
 * Update blends from the last colours toward the targets, but only while the game is unpaused.
 */
using System.Collections.Generic;
using UnityEngine;

public class RotatingBackground : MonoBehaviour {

    public float Speed = 5;
    public List<Material> Materials = new List<Material>();
    public float SwitchColorInterval = 5;

    public float MinBrightness = 0;
    public float MaxBrightness = 1;

    public float MinSkyBrightness = 0;
    public float MaxSkyBrightness = 0.5f;

    float counter;
    float lastSwitchCounterVal;
    Dictionary<Material, Color> lastColors = new Dictionary<Material, Color>();
    Dictionary<Material, Color> nextColors = new Dictionary<Material, Color>();

    Color lastSkyColor;
    Color nextSkyColor;

	// Use this for initialization
	void Awake () {
        
    }

    void Start () {
		foreach(Material m in Materials)
        {
            // Seeding both maps before SwitchColors runs gives every material an entry, since
            // Update reads them by indexer.
            lastColors[m] = nextColors[m] = m.color;
        }

        nextSkyColor = lastSkyColor = RenderSettings.fogColor = Camera.main.backgroundColor;
        SwitchColors();
	}
	
	// Update is called once per frame
	void Update () {
        if (!GameManager.GamePaused)
        {  
            // Example: with Speed 5 the object turns 5 degrees per second, dropping to 0.5 while
            // TimeBombClock is above zero.
            transform.Rotate(0, Time.deltaTime * Speed * (GameManager.TimeBombClock > 0 ? 0.1f : 1), 0);
            counter = counter + Time.deltaTime;

            foreach (Material m in Materials)
            {
                // The blend factor is the time since the last switch divided by the interval,
                // clamped to 0..1; with interval 5 and 2.5 seconds elapsed, t is 0.5, halfway to
                // the target.
                m.color = Color.Lerp(lastColors[m], nextColors[m], Mathf.Clamp((counter - lastSwitchCounterVal) / SwitchColorInterval, 0f, 1f));
            }

            RenderSettings.fogColor = Color.Lerp(lastSkyColor, nextSkyColor, (counter - lastSwitchCounterVal) / SwitchColorInterval);
            Camera.main.backgroundColor = RenderSettings.fogColor;
        }
    }

    void SwitchColors()
    {
        foreach(Material m in Materials)
        {
            lastColors[m] = m.color;
            nextColors[m] = new Color(Random.Range(MinBrightness, MaxBrightness), Random.Range(MinBrightness, MaxBrightness), Random.Range(MinBrightness, MaxBrightness));
        }
        lastSkyColor = RenderSettings.fogColor;
        nextSkyColor = new Color(Random.Range(MinSkyBrightness, MaxSkyBrightness), Random.Range(MinSkyBrightness, MaxSkyBrightness), Random.Range(MinSkyBrightness, MaxSkyBrightness));
        Invoke("SwitchColors", SwitchColorInterval);
        lastSwitchCounterVal = counter;
    }

}
