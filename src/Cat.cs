/*
 * Drives one cat: a kinematic Rigidbody that, once given a follow target, is moved each physics
 * step toward a point at a set distance and yaw offset from that target, and otherwise counts down
 * to sitting. Update turns the root toward the target and polls a pickup action that, while
 * running, freezes both the cat and the player. LateUpdate then eases a visuals child toward the
 * root's yaw. JumpToTarget computes a ballistic arc that UpdateJumping plays back after a slowed
 * wind-up, restoring the previous state on landing. Animator triggers are switched only when the
 * desired action differs from the current one.
 */
using UnityEngine;

public class Cat : MonoBehaviour
{
    /// <summary>
    /// Locked turns off this object's colliders. SetState handles only the Idle and Locked pair;
    /// every other change is a plain assignment, and OnCaught, JumpToTarget and CatDelivery write
    /// m_State directly.
    /// </summary>
    public enum E_State
    {
        Idle,
        Locked,
        Jump,
        Follow,
        Delivered
    }

    /// <summary>
    /// Default maps to no animator trigger, so switching to or from it only sets or resets the
    /// other action's trigger.
    /// </summary>
    public enum E_Action
    {
        Default,
        Idle,
        Sit,
        Jump
    }

    public Transform m_Visuals;
    /// <summary>
    /// World yaw of m_Visuals as last set by SetAngleInternal; it has to be kept because the child
    /// turns with the root before LateUpdate runs.
    /// </summary>
    private float m_VisualsAngle;

	// Use this for initialization
	void Awake()
	{
        m_RigidBody = GetComponent<Rigidbody>();        
        m_Animator = GetComponentInChildren<Animator>();

        // Kinematic, so only FixedUpdate's MovePosition and the jump's direct position writes
        // place the cat, with no gravity or forces acting on it.
        m_RigidBody.isKinematic = true;
	}

    public Rigidbody GetRigidBody()
    {
        return m_RigidBody;
    }

    public bool IsWalking()
    {
        return m_Walking;
    }

    public bool IsSitting()
    {
        return m_Sitting;
    }

    public void DisableCollision()
    {
    }

    public void EnableCollision()
    {
    }

	// Use this for initialization
	void Start()
	{
        // Make sure physics is synced up with animations
        if (m_State == E_State.Locked)
            LockInternal();
        // Seeds the eased yaw from the visuals' starting orientation so LateUpdate begins from
        // where the model already faces.
        m_VisualsAngle = m_Visuals.eulerAngles.y;
	}

    void FixedUpdate()
    {
        // A running pickup action freezes following; the cat stays put until the action reports
        // done. A jump moves the cat itself.
        if (m_FollowTarget != null && !m_ActionInProgress && m_State != E_State.Jump)
        {
            // Get target position 
            float targetYAngle = m_FollowTarget.eulerAngles.y + m_FollowAngleDeg;
            // The target point lies m_FollowDistance away at the target's yaw plus
            // m_FollowAngleDeg; with an angle of 180 and the target facing +Z, (sin, cos) is (0,
            // -1) and the point sits straight behind it.
            float targetYAngleRad = Mathf.Deg2Rad * targetYAngle;
            Vector3 relativeTargetPos = Vector3.zero;
            relativeTargetPos.x = Mathf.Sin(targetYAngleRad);
            relativeTargetPos.z = Mathf.Cos(targetYAngleRad);
            Vector3 targetPos = m_FollowTarget.position + relativeTargetPos * m_FollowDistance;
            Vector3 delta = targetPos - transform.position;
            float deltaLength = delta.magnitude;
            float distToTarget = Mathf.Abs(deltaLength);
            // Within 0.01 units the cat counts as arrived and drops to the stand-still branch
            // below.
            if (distToTarget > 0.01f)
            {
                // Set RigidBody position
                float maxMove = m_MoveSpeed * m_MoveSpeedCoeff * Time.fixedDeltaTime;
                // The step is capped by speed times fixedDeltaTime: at 20 units/s and a 0.02 s
                // step it moves at most 0.4 units, so a point 0.1 away is reached in one step with
                // displacement 0.1.
                float displacement = Mathf.Min(distToTarget, maxMove) * Mathf.Sign(deltaLength);
                delta.Normalize();
                Vector3 deltaPos = transform.position + delta * displacement;
                m_RigidBody.MovePosition(deltaPos);

                // The animation blend is the fraction of a full step used: 1 while far away, 0.25
                // in the 0.1 example above as the cat closes in.
                float coeff = displacement / maxMove;
                m_Animator.SetFloat("forward", coeff);

                // Only on the switch from standing does it go back to the idle action and draw a
                // fresh sit delay between 0.4 and 1.2 seconds.
                if (!m_Walking)
                {
                    m_Walking = true;
                    m_Sitting = false;
                    m_DesiredAction = E_Action.Idle;
                    m_SitTimer = Random.Range(m_SitDelayMin, m_SitDelayMax);
                }
                // Returning skips the stand-still countdown below, so the sit delay does not run
                // while moving.
                return;
            }
        }
        // Reached when there is no target, a pickup action is running, a jump is underway or the
        // cat is already at its point.
        m_Walking = false;
        m_Animator.SetFloat("forward", 0.0f);

        // The sit delay runs down only here; once it is spent the cat sits and stays seated until
        // something sets m_Sitting false again.
        if (m_SitTimer > 0.0f)
        {
            m_SitTimer -= Time.fixedDeltaTime;
        }
        else if (!m_Sitting)
        {
            m_Sitting = true;
            m_DesiredAction = E_Action.Sit;
        }
    }

    void Update()
    {
        // Rotate towards the direction of movement
        if (m_FollowTarget != null)
        {
            Vector3 forward;
            Vector3 targetPos = m_FollowTarget.position;

            // With m_FollowDirection set, the cat faces the way the target moved since the last
            // frame; when the target did not move, or the flag is off, it faces the target itself.
            Vector3 deltaMove = targetPos - m_FollowTargetPrevPos;
            if (deltaMove != Vector3.zero && m_FollowDirection)
            {
                forward = deltaMove;
            }
            else
            {
                forward = targetPos - transform.position;
            }
            // Flattened so only the yaw of the root changes.
            forward.y = 0.0f;

            transform.forward = forward;

            // Stored every frame so the next frame's movement delta covers one frame only.
            m_FollowTargetPrevPos = targetPos;
        }

        // Jump update before action in case of cancel due to collision at the end
        UpdateJumping();

        // Update Action
        if (m_ActionInProgress)
        {
            // The pickup action is polled each frame; its true return ends it and releases the
            // freeze taken in OnPickup, one unfreeze for each freeze.
            if (m_PickupAction.UpdateAction())
            {
                m_ActionInProgress = false;

                GameManager.ms_Instance.UnfreezePlayer();
            }
        }
      
        UpdateAction();                  
    }

    /// <summary>
    /// Swaps animator triggers only on a change: the old action's trigger is reset so it cannot
    /// fire late, then the new one is set. Repeated calls without a change do nothing.
    /// </summary>
    public void UpdateAction()
    {
        if (m_DesiredAction == m_CurrentAction)
            return;

        SetAnimationTrigger(m_CurrentAction, false);
        m_CurrentAction = m_DesiredAction;
        SetAnimationTrigger(m_CurrentAction, true);
    }

    /// <summary>
    /// Eases the visuals child toward the root's yaw the short way round. Turn rate is max(400, 800
    /// × gap / 180) degrees per second: 400 for any gap up to 90 degrees, 600 at 135 and 800 at
    /// 180.
    /// </summary>
    void LateUpdate()
    {
        float targetAngle = GetTargetAngle();
        float angle = GetAngleInternal();
        float deltaAngle = MathHelpers.NormalizeAngle180(targetAngle - angle);
        float absAngle = Mathf.Abs(deltaAngle);
        if (absAngle > 0.1f)
        {
            float maxAngle = Mathf.Max(m_MinRotSpeed, m_MaxRotSpeed * absAngle / 180.0f);
            float newAngle = Mathf.MoveTowardsAngle(angle, targetAngle, maxAngle * Time.deltaTime);
            SetAngleInternal(newAngle);
        }
    }

    float GetTargetAngle()
    {
        return transform.eulerAngles.y;
    }

    float GetAngleInternal()
    {
        // The world yaw last set, before the root turned and took its visuals child along.
        return m_VisualsAngle;
    }

    void SetAngleInternal(float angle)
    {
        Vector3 euler = m_Visuals.eulerAngles;
        euler.y = angle;
        m_Visuals.eulerAngles = euler;
        m_VisualsAngle = angle;
    }

    /// <summary>
    /// Only Locked to Idle re-enables this object's colliders and only Idle to Locked disables
    /// them; every other change, such as Idle to Follow, just stores the state.
    /// </summary>
    public void SetState(E_State state)
    {
        if (state == m_State)
            return;

        if (m_State == E_State.Locked && state == E_State.Idle)
            UnlockInternal();
        else if (m_State == E_State.Idle && state == E_State.Locked)
            LockInternal();

        m_State = state;
    }

    // Jumping
    public void JumpToTarget(Vector3 targetPosition)
    {
        // The start position is fixed first because GetJumpTime and GetJumpPosition measure from
        // it.
        m_JumpStartPos = transform.position;
        m_JumpTargetPos = targetPosition;

        // Rotate towards target as if could walk to it
        Vector3 forward = m_JumpTargetPos - m_JumpStartPos;
        forward.y = 0.0f;
        transform.forward = forward;

        // Physics.gravity can be scaled by GamePhysics, so the arc uses its current magnitude.
        float gravity = Physics.gravity.magnitude;

        // Horizontal distance
        Vector3 targetPosFlat = new Vector3(m_JumpTargetPos.x, 0.0f, m_JumpTargetPos.z);
        Vector3 startPosFlat = new Vector3(transform.position.x, 0.0f, transform.position.z);
        float flatDist = Vector3.Distance(targetPosFlat, startPosFlat);

        // Height Offset = max(0, heigh difference) + offset
        float heightDiff = m_JumpTargetPos.y - transform.position.y;
        // The apex aim sits m_JumpHeightOffset, 2 units, above the higher end; tan of the launch
        // angle is 4 × that height / horizontal distance, the slope of a symmetric parabola that
        // high over the span. Start and target must differ horizontally, since that distance
        // divides here.
        float heightOffset = Mathf.Max(0.0f, heightDiff) + m_JumpHeightOffset;

        // Find jump angle
        float jumpAngle = Mathf.Atan(4.0f * heightOffset / flatDist);

        // Find jump velocity
        float velocity = (1.0f / Mathf.Cos(jumpAngle)) * Mathf.Sqrt(0.5f * gravity * flatDist * flatDist / (flatDist * Mathf.Tan(jumpAngle) - heightDiff));
        // The speed solves heightDiff = d·tanθ − g·d²/(2v²cos²θ) for v. Its divisor d·tanθ −
        // heightDiff equals 4·heightOffset − heightDiff, which stays positive because the offset
        // is 2. Example: d 8, level ground, g 9.81 gives θ 45°, v about 8.86, vertical speed about
        // 6.26 and an apex 2 units up. The vector is built facing +Z and turned next.
        Vector3 jumpDirection = new Vector3(0.0f, velocity * Mathf.Sin(jumpAngle), velocity * Mathf.Cos(jumpAngle));

        // Rotate to match direction
        float angle = Vector3.Angle(Vector3.forward, targetPosFlat - startPosFlat);
        // Vector3.Angle is unsigned; the sign of the x difference makes it a yaw that AngleAxis
        // turns from +Z toward +X for positive values, matching the target's side.
        angle *= Mathf.Sign(m_JumpTargetPos.x - transform.position.x);
        m_JumpVelocity = Quaternion.AngleAxis(angle, Vector3.up) * jumpDirection;

        // Get jump time
        m_JumpDuration = GetJumpTime(m_JumpTargetPos);
        // GetJumpTime must run after m_JumpVelocity is set, since it reads its vertical part; for
        // the level example it returns about 1.28.
        m_JumpTimer = 0.0f;

        // Disable collision until landed
        DisableCollision();

        // Animation before jump
        m_JumpTransition = true;

        // Change state
        m_PreviousState = m_State;
        // The previous state is restored on landing. Sitting is cleared and the idle action
        // requested so the wind-up starts from standing.
        m_State = E_State.Jump;
        m_Sitting = false;
        m_DesiredAction = E_Action.Idle;
    }

    /// <summary>
    /// Plays a jump in two phases on a timer that runs at twice real time. First a wind-up: for the
    /// first 20% of the duration the jump-prep blend climbs from 0 to 1 with the animator slowed to
    /// a tenth, then the pose is held until 50%. With a 1.28 duration that is 0.256 and 0.64 timer
    /// units, about 0.13 and 0.32 seconds. The timer then restarts at zero for the flight.
    /// </summary>
    void UpdateJumping()
    {
        if (m_State != E_State.Jump)
            return;
        
        m_JumpTimer += Time.deltaTime * m_JumpSpeedCoeff;

        // Animation before jump
        if (m_JumpTransition)
        {
            float jumpTransitionTime = m_JumpTransitionRatio * m_JumpDuration;
            float coeff = m_JumpTimer / jumpTransitionTime;

            // End Animation, start jumping
            if (coeff >= 1.0f)
            {
                float pauseTime = m_JumpPauseRatio * m_JumpDuration;
                if (m_JumpTimer < pauseTime)
                {
                    // Freeze  animation and hold condition fulfilled
                    return;
                }

                // Initiate jump, reset animation
                m_DesiredAction = E_Action.Jump;
                // Animator speed is restored only here, so it stays at 0.1 throughout the hold.
                m_Animator.speed = 1.0f;
                m_JumpTransition = false;
                // Reset so flight time counts from launch, matching GetJumpPosition, whose t = 0
                // is m_JumpStartPos.
                m_JumpTimer = 0.0f;
            }
            else
            {
                m_Animator.SetFloat("jump-prep", coeff);
                m_Animator.speed = 0.1f;

                return;
            }
        }

        // At or past the computed time the cat is snapped onto the target instead of evaluating
        // the arc, which by then would have run past it.
        if (m_JumpTimer >= m_JumpDuration)
        {
            // Reached end: snap on position
            transform.position = m_JumpTargetPos;

            // Enable collision
            EnableCollision();

            // Change state
            m_Animator.SetFloat("jump-prep", 0.0f);

            // Landing mirrors the start of a walk: idle action requested and a new 0.4 to 1.2
            // second sit delay drawn.
            m_Walking = true;
            m_Sitting = false;
            m_DesiredAction = E_Action.Idle;
            m_SitTimer = Random.Range(m_SitDelayMin, m_SitDelayMax);

            m_State = m_PreviousState;
            m_JumpTransition = false;
        }
        else
        {
            // In flight the position is written directly each frame from the closed-form arc.
            transform.position = GetJumpPosition(m_JumpTimer);
        }
    }

    Vector3 GetJumpPosition(float time)
    {
        // Projectile position start + v·t + ½·g·t², with Physics.gravity pointing down.
        Vector3 expectedPos = (m_JumpVelocity * time) + (0.5f * Physics.gravity * time * time);
        return m_JumpStartPos + expectedPos;
    }

    // 2 solutions to the second grad equations exist, we only want the biggest
    float GetJumpTime(Vector3 position)
    {
        float gravity = Physics.gravity.magnitude;
        Vector3 delta = position - m_JumpStartPos;
        float vy = m_JumpVelocity.y;
        // Solves delta.y = vy·t − ½·g·t² for t; the plus root is the later crossing, on the way
        // down. Level example: vy 6.26, g 9.81 gives 0.64 + 0.64 = 1.28.
        float value = (vy / gravity) + Mathf.Sqrt((vy * vy / (gravity * gravity)) - (2 * delta.y / gravity));
        return value;
    }

    // Locked handler (colliders are disabled)
    void LockInternal()
    {
        // GetComponents covers only this object's colliders, not those on children.
        Collider[] comps = GetComponents<Collider>();
        foreach (Collider c in comps)
            c.enabled = false;
    }

    void UnlockInternal()
    {
        Collider[] comps = GetComponents<Collider>();
        foreach (Collider c in comps)
            c.enabled = true;
    }

    void OnTriggerEnter(Collider other)
    {
        // Cat is in collision with player, automatically take it
        if (other.tag == "Player")
            OnCaught();
    }

    // Following/delivering handlers
    public void StartFollowing(Transform target, float distance, float angle, float speedCoeff, bool followDirection)
    {
        // Distance and angle place the follow point relative to the target's yaw, with 180 behind
        // it; speedCoeff scales the base speed; followDirection picks whether Update faces the
        // target's motion or the target. The previous position is seeded so the first frame's
        // motion delta is zero.
        m_FollowTarget = target;
        m_FollowDistance = distance;
        m_FollowAngleDeg = angle;
        m_FollowDirection = followDirection;
        m_FollowTargetPrevPos = m_FollowTarget.position;
        m_MoveSpeedCoeff = speedCoeff;

        m_Walking = true;
        m_Sitting = false;
        m_DesiredAction = E_Action.Idle;
        m_SitTimer = Random.Range(m_SitDelayMin, m_SitDelayMax);
    }

    /// <summary>
    /// Clearing the target lets FixedUpdate fall into its stand-still branch on the next step.
    /// </summary>
    public void StopFollowing()
    {
        m_FollowTarget = null;
        m_Walking = false;
    }

    /// <summary>
    /// Only an Idle cat can be caught, so a cat that is following, delivered, locked or jumping
    /// ignores player contact, and the manager hears of each catch once.
    /// </summary>
    public void OnCaught()
    {
        if (m_State == E_State.Idle)
        {
            m_State = E_State.Follow;

            // Forward event
            CatManager.ms_Instance.OnCatCaught(this);
        }
    }

    /// <summary>
    /// Without a pickup action nothing is frozen. With one, FixedUpdate stops moving the cat and
    /// the player stays frozen until Update sees the action finish.
    /// </summary>
    public void OnPickup()
    {
        if (m_PickupAction != null)
        {
            m_PickupAction.StartAction();
            m_ActionInProgress = true;

            GameManager.ms_Instance.FreezePlayer();
        }
    }

    void SetAnimationTrigger(E_Action action, bool on)
    {
        string triggerName = GetActionTriggerName(action);
        if (triggerName.Length > 0)
        {
            if (on)
                m_Animator.SetTrigger(triggerName);
            else
                m_Animator.ResetTrigger(triggerName);
        }
    }

    string GetActionTriggerName(E_Action action)
    {
        switch (action)
        {
            case E_Action.Idle:
                return "idle";
            case E_Action.Sit:
                return "sit";
            case E_Action.Jump:
                return "jump";
            default:
                return string.Empty;
        }
    }

    private float m_FollowDistance;
    private float m_FollowAngleDeg;
    private Vector3 m_FollowTargetPrevPos;
    private bool m_FollowDirection;
    private Transform m_FollowTarget;
    /// <summary>
    /// Multiplier on m_MoveSpeed, set by StartFollowing.
    /// </summary>
    private float m_MoveSpeedCoeff = 1.0f;

    /// <summary>
    /// Follow speed in units per second before m_MoveSpeedCoeff.
    /// </summary>
    private const float m_MoveSpeed = 20.0f;
    private const float m_MinRotSpeed = 400.0f;
    private const float m_MaxRotSpeed = 800.0f;

    private Rigidbody m_RigidBody;
    private Animator m_Animator;

    /// <summary>
    /// An initial Locked value is applied in Start, because SetState is not called for it.
    /// </summary>
    public E_State m_State;

    public Action.Action m_PickupAction;
    /// <summary>
    /// True from OnPickup until the pickup action reports done.
    /// </summary>
    private bool m_ActionInProgress;

    private bool m_Walking;

    private bool m_Sitting;
    /// <summary>
    /// Seconds left before sitting; counts down only while standing in FixedUpdate.
    /// </summary>
    private float m_SitTimer;
    private float m_SitDelayMin = 0.4f;
    private float m_SitDelayMax = 1.2f;

    // Jumping
    private bool m_JumpTransition;
    private float m_JumpTimer;
    private float m_JumpDuration;
    private Vector3 m_JumpStartPos;
    private Vector3 m_JumpTargetPos;
    private Vector3 m_JumpVelocity;
    private const float m_JumpHeightOffset = 2.0f;
    private const float m_JumpTransitionRatio = 0.2f;
    private const float m_JumpPauseRatio = 0.5f;
    /// <summary>
    /// The jump timer advances at this many times real time, so every jump phase plays twice as
    /// fast as the computed flight.
    /// </summary>
    private const float m_JumpSpeedCoeff = 2.0f;

    //-----------------
    // Actions
    //-----------------
    private E_State m_PreviousState;
    
    /// <summary>
    /// Desired is what the logic asks for; current is what the animator last got, reconciled by
    /// UpdateAction.
    /// </summary>
    private E_Action m_DesiredAction;
    private E_Action m_CurrentAction;
}
