/*
 * Moves an object vertically to destinationY once OnTriggered is called, and can destroy
 * Explodable objects in its path. Start fixes the direction from the starting height. Each Update
 * then steps by movementSpeed, snaps to the target when it is reached or passed, and stops the
 * looping sound, playing the optional finish clip. When destroyExplodables is set, it also
 * overlap-tests its box for explodables after every half box height travelled.
 */
using UnityEngine;

public class Elevator : MonoBehaviour
{
    public float destinationY = 0;
    /// <summary>
    /// Added to the height with its sign, so a downward trip needs a negative value; for example,
    /// -5 at 60 frames per second lowers the elevator by about 0.083 per frame.
    /// </summary>
    public float movementSpeed = 5f;
    public AudioClip clipDone;
    public bool destroyExplodables = false;

    /// <summary>
    /// Buffer for the non-allocating overlap query, so at most 16 colliders are seen per check and
    /// any beyond that are not reported.
    /// </summary>
    private Collider[] checkColliders = new Collider[16];

    private bool isTriggered = false;
    private bool isFinished = false;
    public AudioSource audioSourceElevator;
    public AudioSource audioSourceExplosion;

    private Vector3 nextPosition;

    private ElevatorDirection direction;

    public LayerMask explodableLayerMask;

    private Vector3 halfExtents;

    private float movedYSinceLastExplosionCheck;

    private enum ElevatorDirection
    {
        Up,
        Down
    }

    void Awake()
    {
        audioSourceElevator = GetComponent<AudioSource>();

        BoxCollider boxCollider = GetComponent<BoxCollider>();
        // Half the collider size serves both as the overlap box's half extents and, through its y,
        // as the travel distance between checks.
        halfExtents = 0.5f * boxCollider.size;
    }
    
    void Start ()
    {
        nextPosition = transform.position;

        // If destinationY equals the starting height, Up is chosen and, with a non-negative speed,
        // the first triggered Update already finishes the trip.
        direction = destinationY < transform.position.y ? ElevatorDirection.Down : ElevatorDirection.Up;
    }
    
    void Update ()
    {
        if(isTriggered && !isFinished)
        {
            float speed = movementSpeed * Time.deltaTime;
            nextPosition.y += speed;

            movedYSinceLastExplosionCheck += speed;

            // Overshoot in either direction is clamped to destinationY, and isFinished then stops
            // all further movement and checks.
            if((direction == ElevatorDirection.Down && nextPosition.y <= destinationY) || (direction == ElevatorDirection.Up && nextPosition.y >= destinationY))
            {
                nextPosition.y = destinationY;
                isFinished = true;

                audioSourceElevator.Stop();

                if(clipDone != null)
                {
                    audioSourceElevator.loop = false;
                    audioSourceElevator.PlayOneShot(clipDone);
                }
            }

            transform.position = nextPosition;

            // The query runs only after moving half the box height, up or down. With a size.y of 2
            // it runs once per unit travelled.
            if(destroyExplodables && Mathf.Abs(movedYSinceLastExplosionCheck) >= halfExtents.y)
            {
                int collidersCount = Physics.OverlapBoxNonAlloc(transform.position, halfExtents, checkColliders, Quaternion.identity, explodableLayerMask.value, QueryTriggerInteraction.Ignore);

                for(int i = 0; i < collidersCount; i++)
                {
                    Collider collider = checkColliders[i];
                    Explodable explodable = collider.gameObject.GetComponent<Explodable>();
                    if(explodable != null)
                    {
                        explodable.DoExplode();
                        audioSourceExplosion.Play();
                    }
                }

                // Resetting after each query spaces the checks by distance travelled rather than
                // by frame count.
                movedYSinceLastExplosionCheck = 0f;
            }
        }
    }

    /// <summary>
    /// A call after the trip has finished restarts the elevator sound but moves nothing, because
    /// isFinished stays true.
    /// </summary>
    public void OnTriggered()
    {
        isTriggered = true;
        audioSourceElevator.Play();
    }
}
