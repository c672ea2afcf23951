/*
 * Rigidbody character controller whose stick input is taken relative to the main camera, which it
 * keeps following. Update reads controllers and applies facing, and FixedUpdate checks the ground,
 * sets velocity and snaps toward the ground. LateUpdate places the camera. m_UpdateMotion carries
 * new input from Update to UpdateMotion. m_FreezeMotion halts motion and rotation while inputs are
 * still read, and m_WaypointMotion skips the physics steps and keeps only ramped horizontal input.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class SimpleController : MonoBehaviour
{
	[Tooltip("Walk speed in units / second")]
	public float m_MotionSpeed = 5;

	[Tooltip("Speed limit in units / second")]
	public float m_MaxSpeed = 5;

	/// <summary>
	/// Seconds to ramp input x through a full unit in waypoint motion; the deceleration time
	/// applies when the sign reverses.
	/// </summary>
	public float m_AccelerationTime;
	public float m_DecelerationTime;

	[Tooltip("Height of the capsule above the ground")]
	public float m_CapsuleDist = 2;

	[Tooltip("Height max at which the capsule is snapped to the ground")]
	public float m_CapsuleSnapDist = 2.5f;
	[Tooltip("Height change max for snapping the capsule (units per second)")]
	public float m_CapsuleSnapMaxSpeed = 1;

	public Transform m_CameraTarget;
	[System.NonSerialized]
	public float m_CameraHeightOffset;
	[System.NonSerialized]
	public float m_CameraDistFactor = 1;

	public string[] m_IgnoredLayers;

	private Rigidbody m_RigidBody;
	private CapsuleCollider m_Capsule;

	private ControllerInfo[] m_Controllers;

	private Vector2 m_LeftInput = Vector2.zero;

	[System.NonSerialized]
	public bool m_WaypointMotion;
	[System.NonSerialized]
	public bool m_FreezeMotion;
	[System.NonSerialized]
	public bool m_FreezeCamera;

	private Vector2 m_MotionDir;
	private float m_MotionSpeedCoeff;
	private bool m_UpdateMotion;
	private Vector2 m_PrevInput;

	private Vector3 m_CameraPos;
	private Vector3 m_CameraPosOffset;

	private float m_HeightStart;

	[System.NonSerialized]
	public Vector3 m_TargetDir;

	private Vector3 m_GroundContactNormal;
	private bool m_IsGrounded;

	private bool m_AnyButtonSwitched;
	private bool m_AnyButtonHeldDown;

	private int m_CheckGroundLayerMask;

	public float GetCurrentSpeed()
	{
		return m_WaypointMotion ? m_MotionSpeedCoeff * m_MotionSpeed : m_RigidBody.velocity.magnitude;
	}

	public float GetMaxSpeed()
	{
		return m_WaypointMotion ? m_MotionSpeed : m_MaxSpeed;
	}

	public Vector2 GetLeftInput()
	{
		return m_LeftInput;
	}

	public Vector2 GetMotionDir()
	{
		return m_MotionDir;
	}

	public float GetMotionSpeedCoeff()
	{
		return m_MotionSpeedCoeff;
	}
	
	public bool IsGrounded()
	{
		return m_IsGrounded;
	}

	public bool IsAnyButtonSwitched()
	{
		return m_AnyButtonSwitched;
	}

	public bool IsAnyButtonHeldDown()
	{
		return m_AnyButtonHeldDown;
	}

	public int GetGroundLayerMask()
	{
		return m_CheckGroundLayerMask;
	}

	void Awake()
	{
		// Ground casts hit every layer except the object's own and each one named in
		// m_IgnoredLayers.
		m_CheckGroundLayerMask = ~(1<<gameObject.layer);
		foreach (string layer in m_IgnoredLayers)
		{
			int layerIndex = LayerMask.NameToLayer(layer);
			m_CheckGroundLayerMask &= ~(1 << layerIndex);
		}
	}

	void Start()
	{
		m_RigidBody = GetComponent<Rigidbody>();
		m_Capsule = GetComponent<CapsuleCollider>();
		// push the capsule a bit up
		Vector3 capsulePos = m_Capsule.center;
		// Example: m_CapsuleDist 2 raises the centre by 1 and cuts the height by 1, so the
		// collider's bottom sits 1.5 above the transform, a gap StickToGroundHelper holds over the
		// ground.
		capsulePos.y += m_CapsuleDist * 0.5f;
		m_Capsule.center = capsulePos;
		m_Capsule.height -= m_CapsuleDist * 0.5f;

		int numControllers = InputManager.GetNumAvailableControllers();
		m_Controllers = new ControllerInfo[numControllers];
		for (int controllerIndex = 0; controllerIndex < numControllers; ++controllerIndex)
		{
			m_Controllers[controllerIndex] = InputManager.GetNextAvailableController();
		}

		m_CameraPos = Camera.main.transform.position;
		m_CameraPosOffset = m_CameraPos - transform.position;

		m_HeightStart = transform.position.y;

		// Runs UpdateMotion once so m_TargetDir has a facing before any input; the speed
		// coefficient is still 0.
		Vector3 motionDir = -Camera.main.transform.forward;
		m_MotionDir.Set(motionDir.x, motionDir.z);
		m_UpdateMotion = true;
		UpdateMotion();
	}

	void Update()
	{
		UpdateInputs();

		// rotation
		if (!m_FreezeMotion && Vector3.zero != m_TargetDir)
		{
			transform.forward = m_TargetDir;
		}
	}

	void FixedUpdate()
	{
		// position
		if (!m_FreezeMotion && !m_WaypointMotion)
		{
			GroundCheck();
			UpdateMotion();
			StickToGroundHelper();
		}
	}

	void LateUpdate()
	{
		// update camera
		if (!m_FreezeCamera)
		{
			UpdateCameraFollow();
		}
	}

	void UpdateInputs()
	{
		m_LeftInput = Vector2.zero;

		m_AnyButtonSwitched = false;
		m_AnyButtonHeldDown = false;
		// The first controller with a stick direction or a new button press ends the search, so
		// the button flags only cover controllers up to it; when frozen every controller is read.
		foreach (ControllerInfo controller in m_Controllers)
		{
			if (controller.IsAnyButtonDown())
			{
				m_AnyButtonSwitched = true;
			}
			if (controller.IsAnyButtonHeldDown())
			{
				m_AnyButtonHeldDown = true;
			}

			// Even when frozen, we update state

			// inputs

			Vector2 leftDir = controller.GetLeftInputDir();
			if (Vector2.zero != leftDir)
			{
				m_LeftInput = leftDir;
			}

			// motion

			if (m_FreezeMotion)
			{
				continue;
			}

			// special rule for waypoint motion
			if (m_WaypointMotion)
			{
				// Waypoint motion keeps only x, so a purely vertical stick counts as no input.
				leftDir.y = 0;
			}

			if (Vector2.zero == leftDir && !m_AnyButtonSwitched)
			{
				continue;
			}

			if (Vector2.zero != leftDir)
			{
				// acceleration
				if (m_WaypointMotion && m_AccelerationTime > 0)
				{
					// Example: acceleration time 0.5 s and a 0.02 s frame allow 0.04 per frame, so
					// x goes from 0.2 toward 1 only to 0.24. Mathf.Sign(0) is 1, so from rest a
					// positive push uses the acceleration time.
					float dirX = leftDir.x;
					float prevDirX = m_PrevInput.x;

					float deltaX = dirX - prevDirX;
					float rampTime = Mathf.Sign(dirX) == Mathf.Sign(prevDirX) ? m_AccelerationTime : m_DecelerationTime;
					float maxDeltaX = 1 / rampTime * Time.deltaTime;
					deltaX = Mathf.Min(Mathf.Abs(deltaX), maxDeltaX) * Mathf.Sign(deltaX);
					leftDir.x = prevDirX + deltaX;
				}

				// The magnitude becomes the speed fraction and the direction is normalised for the
				// next FixedUpdate.
				m_MotionSpeedCoeff = leftDir.magnitude;
				m_MotionDir = leftDir / m_MotionSpeedCoeff;

				m_UpdateMotion = true;
			}
			// A button press without stick input also stops here, keeping the previous direction
			// and coefficient.
			m_PrevInput = leftDir;

			// Found an available input, don't search any more :P
			return;
		}

		// Motion stops, but m_UpdateMotion stays unset, so existing velocity is left to ground
		// drag and sleep.
		m_MotionSpeedCoeff = 0;
		m_MotionDir = Vector2.zero;
		m_PrevInput = Vector2.zero;
	}

	/// <summary>
	/// Keeps the startup horizontal distance, scaled by m_CameraDistFactor, on the line from the
	/// raised target point through the player and beyond it. The height follows the player's rise
	/// since Start plus m_CameraHeightOffset.
	/// </summary>
	void UpdateCameraFollow()
	{
		if (null != m_CameraTarget)
		{
			float heightOffset = transform.position.y - m_HeightStart + m_CameraHeightOffset;

			Vector3 targetPos = m_CameraTarget.position;
			targetPos.y += heightOffset;

			Vector3 dir = transform.position - targetPos;
			dir.Normalize();

			Vector3 axisHeightOut = m_CameraPosOffset;
			axisHeightOut.y = 0;
			float radius = axisHeightOut.magnitude * m_CameraDistFactor;
			Vector3 camPos = transform.position + dir * radius;
			camPos.y = m_CameraPosOffset.y + heightOffset;

			Camera.main.transform.position = camPos;
		}
	}

	/// <summary>
	/// Turns m_MotionDir (x right, y forward relative to the camera) into a horizontal facing, and
	/// when grounded sets velocity along the ground plane. Example: speed 5 and coefficient 0.5
	/// give 2.5 units per second.
	/// </summary>
	void UpdateMotion()
	{
		if (m_UpdateMotion)
		{
			m_UpdateMotion = false;

			Vector3 dir = Vector3.zero;
			dir.x = m_MotionDir.x;
			dir.z = m_MotionDir.y;
			dir = Camera.main.transform.forward * dir.z + Camera.main.transform.right * dir.x;
			dir.y = 0;
			dir.Normalize();

			// rotation
			if (dir != Vector3.zero)
			{
				m_TargetDir = dir;
			}

			if (m_IsGrounded)
			{
				// position
				dir = Vector3.ProjectOnPlane(dir, m_GroundContactNormal).normalized;
				dir *= m_MotionSpeed * m_MotionSpeedCoeff;
				m_RigidBody.velocity = dir;
			}
		}
	}

	void GroundCheck()
	{
		RaycastHit info;
		// The swept sphere reaches twice m_CapsuleDist below the capsule's bottom, covering the
		// raised gap; triggers are ignored.
		if (Physics.SphereCast(transform.position + m_Capsule.center, m_Capsule.radius, Vector3.down,
								out info, m_Capsule.height * 0.5f - m_Capsule.radius + m_CapsuleDist * 2, m_CheckGroundLayerMask, QueryTriggerInteraction.Ignore))
		{
			m_IsGrounded = true;
			m_GroundContactNormal = info.normal;
		}
		else
		{
			m_IsGrounded = false;
			m_GroundContactNormal = Vector3.up;
		}
	}

	void StickToGroundHelper()
	{
		Vector3 capsulePos = transform.position;

		RaycastHit info;
		if (Physics.Raycast(capsulePos + m_Capsule.center, Vector3.down,
								out info, m_Capsule.height * 0.5f + m_CapsuleSnapDist, m_CheckGroundLayerMask, QueryTriggerInteraction.Ignore))
		{
			// Height of the ground under the capsule centre. The transform moves toward it by at
			// most m_CapsuleSnapMaxSpeed times the fixed step; 1 and 0.02 s allow 0.02 units.
			float targetHeight = capsulePos.y + m_Capsule.center.y - info.distance;

			// Clamp height interpolation speed
			float offsetHeight = targetHeight - capsulePos.y;
			float maxHeight = m_CapsuleSnapMaxSpeed * Time.fixedDeltaTime;
			offsetHeight = Mathf.Min(Mathf.Abs(offsetHeight), maxHeight) * Mathf.Sign(offsetHeight);
			capsulePos.y += offsetHeight;

			transform.position = capsulePos;
			// While snapped, gravity is off, drag is high and a slow body sleeps; off the ground,
			// gravity returns with no drag.
			m_RigidBody.useGravity = false;
			m_RigidBody.drag = 5.0f;

			if (!m_UpdateMotion)
			{
				if (m_RigidBody.velocity.magnitude < 1)
				{
					m_RigidBody.Sleep();
				}
			}
		}
		else
		{
			m_RigidBody.useGravity = true;
			m_RigidBody.drag = 0.0f;
		}
	}
}
