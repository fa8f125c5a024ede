using UnityEngine;

/// <summary>
/// A lemming: walks in its direction while grounded, turns at walls and blockers, and carries out
/// the ability the player gives it. Blocker, Rush and a lit fuse last; Jump and Bomb return it to
/// Walker on landing and after the throw; a bridge is laid at once and it stays a Walker.
/// </summary>
public class Lemming : MonoBehaviour
{
    public Ability ability = Ability.Walker;
    public int direction = 1;
    public bool isGrounded;
    public bool reachedGoal;
    public bool isThroughGroundPlane;

    public Rigidbody body;
    public Collider collider;
    public Animator animator;
    public Transform hand;
    public GameObject prefabBomb;
    public GameObject prefabBridge;
    public GameObject prefabExplosion;

    public float walkSpeed = 1f;
    public float rushFactor = 2f;
    public float jumpSpeed = 4f;
    public float fuseTime = 5f;
    public float explodeRadius = 1.5f;
    public float blockDistance = 0.3f;
    public Vector2 throwForce = new Vector2(120f, 150f);

    private Game game;
    private Bomb bomb;
    private bool walking = true;
    private bool exploding;
    private bool gone;

    void Awake()
    {
        game = GameObject.Find("Game").GetComponent<Game>();
    }

    void Update()
    {
        if(gone)
            return;

        Bounds bounds = collider.bounds;
        RaycastHit hit;
        isGrounded = Physics.Raycast(bounds.center, Vector3.down, out hit, bounds.extents.y + 0.05f, ~(1 << (int)Defs.Layers.Lemming));

        if(ability == Ability.Jump && isGrounded && body.velocity.y <= 0)
            ability = Ability.Walker;

        if(!walking)
            return;

        foreach(Lemming other in game.lemmings)
        {
            float ahead = (other.transform.position.x - transform.position.x) * direction;
            if(other.ability == Ability.Blocker && other != this && ahead > 0 && ahead < blockDistance &&
                Mathf.Abs(other.transform.position.y - transform.position.y) < bounds.extents.y)
            {
                SetDirection(-direction);
                break;
            }
        }

        if(isGrounded)
        {
            Vector3 velocity = body.velocity;
            velocity.x = direction * walkSpeed;
            body.velocity = velocity;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        Vector3 normal = collision.contacts[0].normal;
        // Only something rising above the feet is a wall; a flush neighbouring platform is not,
        // and is stepped on even when first touched at its side.
        bool flush = collision.collider.bounds.max.y <= collider.bounds.min.y + 0.01f;
        if(normal.y > 0.5f || flush)
        {
            Elevator elevator = collision.gameObject.GetComponentInParent<Elevator>();
            if(elevator != null)
                elevator.OnTriggered();
        }
        else if(walking && normal.x * direction < -0.5f)
        {
            SetDirection(-direction);
        }
    }

    // 1 walks right, -1 left; the model faces +x unturned.
    public void SetDirection(int newDirection)
    {
        direction = newDirection;
        transform.rotation = Quaternion.Euler(0, direction > 0 ? 0 : 180, 0);
    }

    public bool IsExploding()
    {
        return exploding;
    }

    public void Explode(bool immediately)
    {
        if(immediately)
        {
            // Run from this frame's invokes: Game calls this while iterating its lemmings, which
            // leaving the field would change.
            Invoke("DoExplode", 0f);
        }
        else if(!exploding)
        {
            // Invoked like Game's delayed nuke effect, so both fall due in the same frame.
            Invoke("DoExplode", fuseTime);
        }

        exploding = true;
    }

    public void DoExplode()
    {
        if(gone)
            return;

        foreach(GameObject explodable in GameObject.FindGameObjectsWithTag("Explodable"))
        {
            if(Vector3.Distance(transform.position, explodable.transform.position) < explodeRadius)
                explodable.GetComponent<Explodable>().DoExplode();
        }

        GameObject explosion = Instantiate(prefabExplosion, transform.position, Quaternion.identity) as GameObject;
        Destroy(explosion, 5f);

        Leave(0f);
    }

    public void Block(bool block)
    {
        ability = block ? Ability.Blocker : Ability.Walker;
        FreezeX(block);
        Walk(!block);
    }

    // Lays the bridge piece with its near end at the lemming's front and its top at its feet.
    public void Bridge()
    {
        Bounds own = collider.bounds;
        GameObject piece = Instantiate(prefabBridge, transform.position, Quaternion.identity) as GameObject;
        Bounds box = piece.GetComponent<Bridge>().colliderBox.bounds;
        float front = direction > 0 ? own.max.x - box.min.x : own.min.x - box.max.x;
        piece.transform.position += new Vector3(front, own.min.y - box.max.y, 0);
    }

    public void Jump()
    {
        ability = Ability.Jump;
        Vector3 velocity = body.velocity;
        velocity.y = jumpSpeed;
        body.velocity = velocity;
    }

    public void ThrowBomb()
    {
        ability = Ability.Bomb;
        FreezeX(true);
        Walk(false);
        animator.Play("Throw", 0, 0f);
    }

    public void CreateBomb()
    {
        bomb = (Instantiate(prefabBomb, hand.position, Quaternion.identity) as GameObject).GetComponent<Bomb>();
        bomb.EnableCollider(false);
        Physics.IgnoreCollision(bomb.collider, collider);
    }

    public void PositionBombOnHand()
    {
        bomb.transform.position = hand.position;
    }

    public void TossBomb()
    {
        bomb.EnableCollider(true);
        bomb.Arm();
        bomb.Kick(new Vector3(throwForce.x * direction, throwForce.y, 0));
        bomb = null;
    }

    public void FreezeX(bool freeze)
    {
        body.constraints = freeze ? body.constraints | RigidbodyConstraints.FreezePositionX : body.constraints & ~RigidbodyConstraints.FreezePositionX;
    }

    public void Walk(bool walk)
    {
        walking = walk;

        if(!walk)
        {
            Vector3 velocity = body.velocity;
            velocity.x = 0;
            body.velocity = velocity;
        }
        // Walking again ends a throw.
        else if(ability == Ability.Bomb)
        {
            ability = Ability.Walker;
        }
    }

    public void Rush()
    {
        ability = Ability.Rush;
        walkSpeed *= rushFactor;
    }

    public Vector3 GetScreenPosition()
    {
        return Camera.main.WorldToScreenPoint(transform.position);
    }

    public void GoalReached(bool required)
    {
        reachedGoal = true;
        game.OnLemmingsGoalReached(this, required);
        Leave(0f);
    }

    public void OnGrounded()
    {
        isThroughGroundPlane = true;
        Leave(1f);
    }

    void Leave(float delay)
    {
        gone = true;

        // A bomb still in the hand goes with the lemming.
        if(bomb != null)
            Destroy(bomb.gameObject);

        game.OnLemmingsDeactivate(this);
        Destroy(gameObject, delay);
    }
}
