/*
 * Spins its transform about its local forward axis each unpaused frame, at RotateSpeed degrees per
 * second times GameManager's game speed. The spin slows to a tenth while the time-bomb clock runs,
 * and clearing RotateCircleYZ stops it.
 */
using UnityEngine;

public class BarrelGroup : MonoBehaviour
{
    private GameManager gameManager;
    public bool RotateCircleYZ = true;
    public float RotateSpeed = 20f;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameManager.GamePaused)
        {
            float timeMod = GameManager.TimeBombClock > 0 ? 0.1f : 1f;

            if (RotateCircleYZ)
            {
                transform.Rotate(Vector3.forward * Time.deltaTime * gameManager.GetGameSpeed() * RotateSpeed * timeMod, Space.Self);
            }
        }
    }
}
