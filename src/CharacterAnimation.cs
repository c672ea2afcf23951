/*
 * Animates the player each LateUpdate from the controller's speed: a damped speed blend, a walk
 * particle effect above three quarters of max speed, step sound scaling, and a Walk or Idle action
 * with a one-second grace before idling. It also eases a visuals child toward the root's yaw and
 * feeds the remaining turn into a tilt blend. Other scripts steer it through public fields:
 * m_ForceSpeed overrides the speed when zero or more, and m_DisableActions holds back trigger
 * changes.
 */
using UnityEngine;
using System;

public class CharacterAnimation : MonoBehaviour
{
    public enum E_Action
    {
        Default,
        Idle,
        Walk,
        Spell
    }

	// Use this for initialization
	void Start()
    {
        m_CharacterAnimator = GetComponentInChildren<Animator>();
        m_SimpleController = GetComponent<SimpleController>();
        m_CharacterSteps = GetComponent<CharacterSteps>();
        m_VisualsAngle = m_Visuals.eulerAngles.y;
	}
	
	// Update is called once per frame
	void LateUpdate()
	{
        UpdateWalk();
        UpdateRotation();
        UpdateAction();
    }

    void UpdateWalk()
    {
        // A negative m_ForceSpeed, the default −1, means use the controller's speed; GameManager
        // sets 0 to hold the character still during the title and ending.
        float currentSpeed = (m_ForceSpeed >= 0.0f) ? m_ForceSpeed : m_SimpleController.GetCurrentSpeed();
        float coeff = currentSpeed / m_SimpleController.GetMaxSpeed();
        m_CharacterAnimator.SetFloat("speed", coeff, m_ForwardDampTime, Time.deltaTime);

        // Enable/Disable walk effect
        const float triggerThreshold = 0.75f;
        if (!m_DisableWalkEffect && coeff > triggerThreshold)
        {
            // Checked so Play is not restarted every frame while already emitting.
            if (!m_WalkEffect.isEmitting)
                m_WalkEffect.Play();
        }
        else
        {
            m_WalkEffect.Stop();
        }

        if (currentSpeed > 0.0f)
        {
            // Moving requests Walk and arms the idle timer only while Walk is not yet current. The
            // timer counts down only while stopped, so after a walk begins, Idle is requested only
            // once the character has stood still for a second in total.
            if (m_CurrentAction != E_Action.Walk)
            {
                m_DesiredAction = E_Action.Walk;
                m_IdleTimer = m_IdleDelay;
            }
        }
        else
        {
            if (m_IdleTimer > 0.0f)
            {
                m_IdleTimer -= Time.deltaTime;
            }
            else if (m_CurrentAction == E_Action.Walk)
            {
                m_DesiredAction = E_Action.Idle;
            }
        }

        // Set movement sound speed coeff
        if (null != m_CharacterSteps)
        {
            // Steps go silent whenever the walk effect is disabled; otherwise they follow the
            // speed ratio.
            if (m_DisableWalkEffect)
                m_CharacterSteps.m_SpeedCoeff = 0.0f;
            else
                m_CharacterSteps.m_SpeedCoeff = coeff;
        }
    }

    void UpdateRotation()
    {
        float targetAngle = GetTargetAngle();
        float angle = GetAngleInternal();
        float deltaAngle = MathHelpers.NormalizeAngle180(targetAngle - angle);
        float absAngle = Mathf.Abs(deltaAngle);
        // Same easing as the cat: max(400, 800·gap/180) degrees per second. Tilt is 0.2 per degree
        // of gap clamped to ±1, so 2.5 degrees gives 0.5 and anything past 5 saturates. It rises
        // with a 0.05 s damp and settles back with a slower 0.2 s damp.
        if (absAngle > 0.1f)
        {
            float maxAngle = Mathf.Max(m_MinRotSpeed, m_MaxRotSpeed * absAngle / 180.0f);
            float newAngle = Mathf.MoveTowardsAngle(angle, targetAngle, maxAngle * Time.deltaTime);
            SetAngleInternal(newAngle);

            // Rotation speed play animation
            float tiltCoeff = Mathf.Clamp(m_TiltAngleFactor * deltaAngle, -m_TiltRange, m_TiltRange);
            m_CharacterAnimator.SetFloat("tilt", tiltCoeff, m_TiltDampTimeUp, Time.deltaTime);
        }
        else
        {
            m_CharacterAnimator.SetFloat("tilt", 0.0f, m_TiltDampTimeDown, Time.deltaTime);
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

    public void StartAction(E_Action action)
    {
        m_DesiredAction = action;
    }

    public void UpdateAction()
    {
        // While actions are disabled the desired action still updates, so the latest request is
        // applied on the first call after re-enabling.
        if (m_DisableActions)
            return;

        if (m_DesiredAction == m_CurrentAction)
            return;

        SetAnimationTrigger(m_CurrentAction, false);
        m_CurrentAction = m_DesiredAction;
        SetAnimationTrigger(m_CurrentAction, true);
    }

    string GetActionTriggerName(E_Action action)
    {
        switch (action)
        {
            case E_Action.Idle:
                return "idle";
            case E_Action.Walk:
                return "walk";
            case E_Action.Spell:
                return "spell";
            default:
                return string.Empty;
        }
    }

    void SetAnimationTrigger(E_Action action, bool on)
    {
        string triggerName = GetActionTriggerName(action);
        if (triggerName.Length > 0)
        {
            if (on)
                m_CharacterAnimator.SetTrigger(triggerName);
            else
                m_CharacterAnimator.ResetTrigger(triggerName);
        }
    }

    private const float m_ForwardDampTime = 0.2f;
    private const float m_TiltDampTimeUp = 0.05f;
    private const float m_TiltDampTimeDown = 0.2f;
    private const float m_TiltRange = 1.0f;
    private const float m_TiltAngleFactor = 0.2f;

    private const float m_MinRotSpeed = 400.0f;
    private const float m_MaxRotSpeed = 800.0f;
    private const float m_MinOrbitRotSpeed = 600.0f;
    private const float m_MaxOrbitRotSpeed = 1200.0f;    

    public Transform m_Visuals;
    private float m_VisualsAngle;

    private Animator m_CharacterAnimator;
    private SimpleController m_SimpleController;
    private CharacterSteps m_CharacterSteps;
    public ParticleSystem m_WalkEffect;
    public ParticleSystem m_SpellEffect;
    private E_Action m_DesiredAction;
    private E_Action m_CurrentAction;

    [NonSerialized]
    public bool m_DisableWalkEffect;
    [NonSerialized]
    public bool m_DisableActions;

    private float m_IdleTimer;
    private float m_IdleDelay = 1.0f;

    [NonSerialized]
    public float m_ForceSpeed = -1.0f;
}
