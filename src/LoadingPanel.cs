using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start screen's loading overlay: active but invisible until FadeIn, which fades it in within
/// the half second that AdManager waits before the ad.
/// </summary>
public class LoadingPanel : MonoBehaviour
{
    public float FadeTime = 0.4f;

    private Image image;
    private bool fadingIn = false;

    private void Awake()
    {
        image = GetComponent<Image>();
        image.color = new Color(0f, 0f, 0f, 0f);
    }

    public void FadeIn()
    {
        fadingIn = true;
    }

    void Update()
    {
        if (fadingIn)
        {
            image.color = new Color(0f, 0f, 0f, Mathf.Clamp(image.color.a + Time.deltaTime / FadeTime, 0f, 1f));
        }
    }
}
