using UnityEngine;

public class Ball : MonoBehaviour
{
    public Vector3 Velocity;
    public Barrel Barrel;

    private void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
		// Movement stops while paused; the velocity is kept and resumes afterwards.
		if (!GameManager.GamePaused)
		{
			transform.position += Velocity * Time.deltaTime;
		}
    }
}
