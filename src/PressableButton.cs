using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button that reports whether it is held down, between pointer down and pointer up.
/// </summary>
public class PressableButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private bool pressed = false;

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;
    }

    public bool IsBeingPressed()
    {
        return pressed;
    }
}
