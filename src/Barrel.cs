/*
 * Defines a barrel that catches a Ball on trigger contact, holds it parented at its centre and
 * fires it along its local up axis. Each frame, Update moves the barrel along a sine or cosine
 * path chosen by BarrelType and ticks a three-second auto-shoot countdown in Timed mode. It also
 * eases a squash scale and turns Z toward a target angle after a catch; that turn ends in a shot
 * for a Goal barrel or when ShootAfterRotate is set. Death barrels explode on contact and ask
 * GameManager to take a life. Freeze halts Update's work and blocks shooting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Selects the motion path in Update, where Start and Goal do not move. Goal also calls NextSystem
/// on a catch and LevelUp after its post-catch turn. Start snaps straight back in ResetRotation.
/// </summary>
public enum BarrelType
{
    Start,
    Sin,
    Cos,
    SlantRight,
    SlantLeft,
    CircleX,
    CircleY,
    CircleZ,
    Goal
}

/// <summary>
/// Normal colours the arrow by whether a ball is held, Death explodes on contact, and Timed shoots
/// automatically when its countdown runs out.
/// </summary>
public enum BarrelMode
{
    Normal,
    Death,
    Timed
}

public class Barrel : MonoBehaviour
{
    public BarrelType BarrelType;
    public BarrelMode BarrelMode;
    public Vector3 StartRotation;
    public bool RotateZAfterCatch = false;
    public float RotationZAfterCatch = 0;
    public bool ShootAfterRotate = false;

    /// <summary>
    /// Path amplitude in local units. The CircleZ and CircleY paths stretch the forward axis by
    /// 1.25.
    /// </summary>
    public float Distance = 5f;
    /// <summary>
    /// Starting phase of counter. The phase then advances at CounterMultiplier times
    /// CounterMultiplier2 per second, and SetSystemSpeed overwrites only the first factor.
    /// </summary>
    public float CounterOffset = 0f;
    public float CounterMultiplier = 1f;
    public float CounterMultiplier2 = 1f;

    public BarrelSystem ParentBarrelSystem;
    public Ball Ball;
    public Text ArrowText;
    public Image ArrowImage;
    public ParticleSystem ShootingEffect;
    public ParticleSystem SparksEffect;
    public ParticleSystem ExplosionEffect;

    /// <summary>
    /// Phase angle, in radians, fed to Sin and Cos in Update.
    /// </summary>
    private float counter = 0;
    private Vector3 startingPosition;
    /// <summary>
    /// Set once a post-catch turn has started. Together with finishedZRotation it gates the turning
    /// code in Update and stops a second catch from starting a new turn.
    /// </summary>
    private bool rotatedAfterCatch = false;
    private float targetZRotation;
    /// <summary>
    /// Squash target for the Y scale. It is set to 0.9 on a catch or shot and returns to 1 once
    /// reached.
    /// </summary>
    private float targetYScale = 1f;
    private float startingTargetZRotation;
    private bool frozen = false;
    private GameManager gameManager;
    private List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
    private bool finishedZRotation = false;
    private float timer = 0f;
    /// <summary>
    /// True for one second after ResetRotation, so that a Goal finishing its turn back does not
    /// shoot and level up.
    /// </summary>
    private bool resetting = false;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        ArrowImage = GetComponentInChildren<Image>();
        ArrowText = GetComponentInChildren<Text>();
        meshRenderers = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
    }

    public void ResetRotation()
    {
        resetting = true;
        Invoke("ClearReset", 1.0f);
        Debug.Log("Resetting Barrel");
        finishedZRotation = false;
        // The flags make Update turn back toward startingTargetZRotation. A Start barrel snaps
        // there instantly instead.
        rotatedAfterCatch = true;
        targetZRotation = startingTargetZRotation;
        if (BarrelType == BarrelType.Start)
        {
            transform.localRotation = Quaternion.Euler(StartRotation);
            rotatedAfterCatch = false;
        }
        else
        {
            // After half a second the flags clear so a later catch can turn again. A frozen barrel
            // never runs Update's turn, so it is snapped to StartRotation instead.
            Invoke("ResetRotationVars", 0.5f);
        }
    }
    void ClearReset()
    {
        resetting = false;
    }

    void ResetRotationVars()
    {
        if (!frozen)
        {
            rotatedAfterCatch = false;
            finishedZRotation = false;
        }
        else
        {
            transform.localRotation = Quaternion.Euler(StartRotation);
            rotatedAfterCatch = false;
        }
    }

    private void Start()
    {
        counter = CounterOffset;
        startingPosition = transform.localPosition;
        transform.localRotation = Quaternion.Euler(StartRotation);
        // eulerAngles.z is read back in the 0 to 360 range, matching the angles that Update and
        // Shoot compare against.
        targetZRotation = transform.localRotation.eulerAngles.z;
        startingTargetZRotation = targetZRotation;
    }

    void Update()
    {
        // While the time-bomb clock is positive, motion and timers run at a tenth of their normal
        // speed.
        float timeMod = GameManager.TimeBombClock > 0 ? 0.1f : 1f;
        
        if (!frozen && !GameManager.GamePaused)
        {
            // With Distance 5, Sin moves between -5 and +5 on y, while CircleZ traces an ellipse
            // of 5 up and 6.25 forward.
            switch (BarrelType)
            {
                case BarrelType.Sin:
                    transform.localPosition = startingPosition + Vector3.up * Mathf.Sin(counter) * Distance;
                    break;
                case BarrelType.SlantRight:
                    transform.localPosition = startingPosition + Vector3.up * Mathf.Sin(counter) * Distance + Vector3.right * Mathf.Sin(counter) * Distance;
                    break;
                case BarrelType.SlantLeft:
                    transform.localPosition = startingPosition + Vector3.up * Mathf.Sin(counter) * Distance - Vector3.right * Mathf.Sin(counter) * Distance;
                    break;
                case BarrelType.Cos:
                    transform.localPosition = startingPosition + Vector3.right * Mathf.Cos(counter) * Distance;
                    break;
                case BarrelType.CircleZ:
                    transform.localPosition = startingPosition + Vector3.up * Mathf.Sin(counter) * Distance + Vector3.forward * Mathf.Cos(counter) * Distance * 1.25f;
                    break;
                case BarrelType.CircleY:
                    transform.localPosition = startingPosition + Vector3.right * Mathf.Sin(counter) * Distance + Vector3.forward * Mathf.Cos(counter) * Distance * 1.25f;
                    break;
                case BarrelType.CircleX:
                    transform.localPosition = startingPosition + Vector3.up * Mathf.Sin(counter) * Distance + Vector3.right * Mathf.Cos(counter) * Distance;
                    break;
                default:
                    break;
            }
            switch (BarrelMode)
            {
                case BarrelMode.Normal:
                    if (ArrowImage != null)
                    {
                        ArrowImage.color = Ball == null ? Color.black : Color.green;
                    }
                    break;
                case BarrelMode.Death:
                    break;
                case BarrelMode.Timed:
                    float prevTimerVal = timer;
                    timer -= Time.deltaTime * timeMod;
                    // The tick sound plays when the whole-second part changes. For example, going
                    // from 2.02 to 1.98 crosses from 2 to 1.
                    if(Ball != null && (int)timer != (int)prevTimerVal)
                    {
                        gameManager.PlayTimerCountClip();
                    }
                    if (timer > 0 && ArrowText != null && Ball != null)
                    {
                        // The label rounds up, so a timer of 2.4 shows "3" and 0.3 shows "1".
                        ArrowText.text = ((int)timer + 1).ToString();
                    }
                    else if (Ball != null && timer <= 0)
                    {
                        // On expiry the timer is pinned at 0 and GameManager fires. The label is
                        // reset to "3" ready for the next catch.
                        timer = 0;
                        if (ArrowText != null) { ArrowText.text = "3"; }
                        gameManager.Shoot();
                    }
                    if (ArrowImage != null)
                    {
                        ArrowImage.color = Ball == null ? Color.black : Color.green;
                    }
                    break;
                default:
                    break;
            }
            
            float delta = targetYScale - transform.localScale.y;
            // Y moves toward the target at 30 times the gap per second, clamped to 0 to 1. X and Z
            // take its reciprocal to preserve volume, so y 0.9 gives x and z of about 1.11.
            float scaleVal = Mathf.Clamp(transform.localScale.y + delta * Time.deltaTime * 30f, 0f, 1f);
            transform.localScale = new Vector3(1 / scaleVal, scaleVal, 1 / scaleVal);
            // Once within 0.01 of the target, the target returns to 1 so the barrel springs back.
            if (Mathf.Abs(delta) <= 0.01f) { targetYScale = 1f; }
            
            if(rotatedAfterCatch && !finishedZRotation)
            {
                // These steps fold the difference into an unsigned shortest gap of 0 to 180. For
                // example, a target of 10 and a current angle of 350 give -340, then 20.
                float zDelta = targetZRotation - transform.localRotation.eulerAngles.z;
                if (zDelta < 0) { zDelta = zDelta + 360; }
                if (zDelta > 180) { zDelta = 360 - zDelta; }
                if (Mathf.Abs(zDelta) > 1f)
                {
                    // Each frame the step is proportional to the gap remaining, which eases the
                    // turn out. A 20° gap at a frame time of 0.02 moves 3°.
                    transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, Mathf.MoveTowardsAngle(transform.localRotation.eulerAngles.z, targetZRotation, Time.deltaTime * zDelta * 7.5f));
                }
                else
                {
                    finishedZRotation = true;
                    // Snaps exactly to the target because Shoot only fires when the Z angle is on
                    // targetZRotation.
                    transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, targetZRotation);
                    // A Goal shoots and levels up only outside the reset window.
                    if (BarrelType == BarrelType.Goal && !resetting)
                    {
                        Shoot();
                        gameManager.LevelUp();
                        Debug.Log("LEVELING UP");
                    }
                    else if (ShootAfterRotate)
                    {
                        Shoot();
                    }
                }
            }
            counter += Time.deltaTime * CounterMultiplier * CounterMultiplier2 * timeMod;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Ball ball = other.GetComponent<Ball>();
        // A Death barrel explodes on any ball contact before the catch logic runs.
        if(BarrelMode == BarrelMode.Death && ball != null)
        {
            Explode();
            return;
        }
            
        // Catches only a ball at rest or one moving more than 120° away from this barrel's up
        // axis. A ball just fired along up is therefore not caught again by the same barrel.
        if( ball != null && (ball.Velocity.magnitude == 0f || Vector3.Angle(ball.Velocity, transform.up) > 120f))
        {
            // Clears the previous holder's reference, so only one barrel holds the ball.
            if(ball.Barrel != null)
            {
                ball.Barrel.Ball = null;
            }
            ball.Barrel = this;
            gameManager.PlayCatchAudioClip();
            targetYScale = 0.9f;
            Ball = ball;
            Ball.transform.SetParent(transform, true);
            // Zeroing Velocity stops Ball's own Update from moving the ball while it is held.
            Ball.transform.localPosition = Vector3.zero;
            Ball.Velocity = Vector3.zero;
            if (ParentBarrelSystem != null)
            {
                ParentBarrelSystem.CurrentBarrel = this;
            }

            // The post-catch turn starts only once, until ResetRotationVars clears the flag.
            if (RotateZAfterCatch && !rotatedAfterCatch)
            {
                rotatedAfterCatch = true;
                targetZRotation = RotationZAfterCatch;
            }
            if(BarrelType == BarrelType.Goal)
            {
                gameManager.NextSystem();
            }
            if(BarrelMode == BarrelMode.Timed)
            {
                // Each catch restarts the three-second countdown.
                timer = 3f;
            }
        }

    }

    /// <summary>
    /// Hides the meshes, effects and arrow, plays the explosion and has GameManager take a life and
    /// reset. Disabling the collider keeps later contacts from exploding again.
    /// </summary>
    public void Explode()
    {
        gameManager.PlayExplosionAudioClip();
        foreach (MeshRenderer renderer in meshRenderers)
        {
            renderer.enabled = false;
        }
        SparksEffect.gameObject.SetActive(false);
        ShootingEffect.gameObject.SetActive(false);
        if (ArrowImage != null) { ArrowImage.enabled = false; }
        if (ArrowText != null) { ArrowText.enabled = false; }
        ExplosionEffect.Play();
        gameManager.TakeLifeAndReset();
        Debug.Log("EXPLODE!");
        GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// Returns true only when a shot happens. The ball leaves at 14 units per second along up.
    /// </summary>
    public bool Shoot()
    {
        if (Ball != null && !frozen)
        {
            // Fires only when rotation is on target, either way round and to a hundredth of a degree,
            // so a barrel still turning does not shoot.
            if (Mathf.Abs(Mathf.DeltaAngle(transform.localRotation.eulerAngles.z, targetZRotation)) < 0.01f)
            {
                Ball.Velocity = transform.up * 14f;
                Ball.transform.SetParent(null);
                // Unparenting keeps the world scale, which includes the barrel's squash. This
                // restores a uniform 0.5.
                Ball.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                Ball.Barrel = null;
                Ball = null;
                targetYScale = 0.9f;
                ShootingEffect.Play();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stops Update's motion and turning and blocks Shoot. Trigger catches still happen while
    /// frozen.
    /// </summary>
    public void Freeze()
    {
        frozen = true;
    }

    public void UnFreeze()
    {
        frozen = false;
    }

    public bool IsFrozen()
    {
        return frozen;
    }
}
