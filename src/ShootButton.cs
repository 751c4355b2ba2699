using UnityEngine;
using UnityEngine.EventSystems;

public class ShootButton : MonoBehaviour, IPointerDownHandler {

    GameManager gameManager;

    // Use this for initialization
    void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Fires on press rather than on release, so shooting responds immediately.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        gameManager.Shoot();
    }
}
