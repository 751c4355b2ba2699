/*
 * Groups child Barrels, tracks which barrel holds the ball and slides the whole group across a
 * grid of cells 16 wide and 12 high. Awake registers the group as each barrel's parent and picks
 * the Start barrel. Update eases the group toward targetPosition and, once it arrives, unfreezes
 * the barrels unless the group is a template. Enter places the group one cell off on the EnterFrom
 * side and slides it to the origin, while Exit slides it one cell toward ExitTo.
 * GetNextEnterFromDirection returns the opposite side, so the next system comes in where this one
 * left.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum Direction
{
    Up,
    Down,
    Right,
    Left
}

public class BarrelSystem : MonoBehaviour
{
    public List<Barrel> Barrels = new List<Barrel>();
    public Barrel CurrentBarrel;
    public Barrel StartBarrel;

    public bool IsTemplate = true;
    public Direction EnterFrom = Direction.Right;
    public Direction ExitTo = Direction.Left;

	public const float GridWidth = 16;
	public const float GridHeight = 12;
    public const float TransitionSpeed = 4f;
    
    private GameManager gameManager;
    private Vector3 targetPosition;
    private bool frozen = false;
    /// <summary>
    /// Static, so it is captured by the first system to wake and shared by all later ones.
    /// Vector3.zero means it has not been set yet.
    /// </summary>
    private static Vector3 originalCameraForwardVec;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        Barrels = new List<Barrel>(GetComponentsInChildren<Barrel>());
        foreach(Barrel barrel in Barrels)
        {
            barrel.ParentBarrelSystem = this;
        }
        // Null if no child barrel has the Start type.
        StartBarrel = CurrentBarrel = Barrels.Where(b => b.BarrelType == BarrelType.Start).FirstOrDefault();
        if(originalCameraForwardVec == Vector3.zero)
        {
            originalCameraForwardVec = Camera.main.transform.forward;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Points every group along the same captured camera direction. Templates stay frozen so
        // they never move or shoot.
        transform.LookAt(transform.position + originalCameraForwardVec, Vector3.up);

        if (IsTemplate)
        {
            Freeze();
        }
    }

    public void ForceSetPosition(Vector3 pos)
    {
        // Setting the target as well stops Update from animating away from this spot.
        targetPosition = transform.localPosition = pos;
    }

	// Update is called once per frame
	void Update ()
    {
        if (!GameManager.GamePaused)
        {
            Vector3 delta = targetPosition - transform.position;
            if (delta.magnitude > 0.001f)
            {
                // Moves four times the remaining distance per second, which eases out. A 16-unit
                // gap at a frame time of 0.02 moves 1.28.
                transform.position += delta * Time.deltaTime * TransitionSpeed;
            }
            else
            {
                // Reaching the target is what unfreezes a non-template system.
                transform.position = targetPosition;
                if (frozen && !IsTemplate)
                {
                    UnFreeze();
                }
            }
        }
    }

    public void ResetBarrels()
    {
        foreach(Barrel barrel in Barrels)
        {
            barrel.ResetRotation();
        }
    }

    public bool Shoot()
    {
        if(CurrentBarrel != null)
        {
            return CurrentBarrel.Shoot();
        }
        return false;
    }

    public void Freeze()
    {
        frozen = true;
        foreach (Barrel barrel in Barrels)
        {
            barrel.Freeze();
        }
    }

    public bool IsFrozen()
    {
        return frozen;
    }

    public void UnFreeze()
    {
        // Templates can never be unfrozen.
        if(IsTemplate)
        {
            return;
        }
        frozen = false;
        foreach (Barrel barrel in Barrels)
        {
            barrel.UnFreeze();
        }
    }

    public void SlideLeft()
    {
        targetPosition -= Vector3.right * GridWidth;
        Debug.Log("Sliding Left " + targetPosition.ToString());
    }

    public void SlideRight()
    {
        targetPosition += Vector3.right * GridWidth;
    }

    public void SlideUp()
    {
        // Up and down follow the group's own up axis, which LookAt may tilt, while left and right
        // use world right.
        targetPosition += transform.up * GridHeight;
    }

    public void SlideDown()
    {
        targetPosition -= transform.up * GridHeight;
    }

    public void Enter()
    {
        switch (EnterFrom)
        {
            case Direction.Up:
                // For example, EnterFrom Right starts the group at (16, 0, 0) and slides it to the
                // origin.
                ForceSetPosition(GridHeight * transform.up);
                SlideDown();
                break;
            case Direction.Right:
                ForceSetPosition(GridWidth * Vector3.right);
                SlideLeft();
                break;
            case Direction.Left:
                ForceSetPosition(GridWidth * Vector3.left);
                SlideRight();
                break;
            case Direction.Down:
                ForceSetPosition(GridHeight * -transform.up);
                SlideUp();
                break;
            default:
                break;
        }
    }

    public void Exit()
    {
        switch (ExitTo)
        {
            case Direction.Up:
                SlideUp();
                break;
            case Direction.Left:
                SlideLeft();
                break;
            case Direction.Right:
                SlideRight();
                break;
            case Direction.Down:
                SlideDown();
                break;
            default:
                break;
        }
    }

    public Direction GetNextEnterFromDirection()
    {
        switch (ExitTo)
        {
            case Direction.Up:
                return Direction.Down;
            case Direction.Left:
                return Direction.Right;
            case Direction.Right:
                return Direction.Left;
            default:
                // Covers an ExitTo of Down, which maps to entering from Up.
                return Direction.Up;
        }
    }

    public void SetSystemSpeed(float speed)
    {
        foreach(Barrel barrel in Barrels)
        {
            // Leaves CounterMultiplier2 at each barrel's own value.
            barrel.CounterMultiplier = speed;
        }
    }

    public void DestroyAfterDelay(float delay)
    {
        // "DestroyAll" is looked up by name, so renaming it breaks this call.
        Invoke("DestroyAll", delay);
    }

    void DestroyAll()
    {
        Destroy(gameObject);
    }
}
