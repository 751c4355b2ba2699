using UnityEngine;

public class CameraButton : MonoBehaviour
{
	private GameCameraHandle handle;
	private bool isDown;
	private PressableButton button;

	private void Awake()
	{
		button = GetComponent<PressableButton>();
		handle = FindObjectOfType<GameCameraHandle>();
	}

	// Use this for initialization
	void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
		// Each held frame raises the tilt by 8 per second, clamped to 0..1, working against the
		// handle's own decay.
		if (button.IsBeingPressed())
		{
			handle.XRotationAxis = Mathf.Clamp(handle.XRotationAxis + Time.deltaTime * 8f, 0f, 1f);
		}
    }
}
