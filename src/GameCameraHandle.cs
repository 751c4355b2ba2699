using UnityEngine;

/// <summary>
/// Tilts the camera about X from 0 to 90 degrees by XRotationAxis, which drifts back to 0 when not
/// pushed.
/// </summary>
public class GameCameraHandle : MonoBehaviour
{
	public float XRotationAxis;
	private float startXRotation;

	private void Awake()
	{
	}

	// Use this for initialization
	void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
		transform.localRotation = Quaternion.Euler(Mathf.LerpAngle(0, 90f, XRotationAxis), 0f, 0f);
		// Decays by 5 times its value per second, so the tilt fades smoothly back to level.
		XRotationAxis = Mathf.Clamp(XRotationAxis - XRotationAxis * Time.deltaTime * 5f, 0f, 1f);
    }
}
