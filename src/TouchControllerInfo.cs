/*
 * Treats one finger as the only button and a horizontal axis, ignoring which E_Button is asked
 * for. The first finger to begin is tracked. Lifting it before the hold delay runs out reports
 * Down, while holding longer reports HeldDown and an axis x taken from its screen position. Left
 * and right directions share that axis, which is cleared each Update, so it is nonzero only while
 * held.
 */
using UnityEngine;

public class TouchControllerInfo : ControllerInfo
{
	enum E_TouchState
	{
		Up,
		Down,
		HeldDown
	}

	E_TouchState	m_TouchState;
	float			m_TouchHoldTimer;

	/// <summary>
	/// Seconds a tracked finger must stay down, counted only in Moved or Stationary frames, before
	/// it counts as held.
	/// </summary>
	const float		m_TouchHoldDelay	= 0.1f;
	const float		m_MinSpeedPosition	= 0.4f;
	const float		m_MaxSpeedPosition	= 0.75f;

	int				m_TouchId = -1;
	Vector2			m_AxisInput;

	public override void Update(float deltaTime)
	{
		m_AxisInput = Vector2.zero;
		// A tap's Down lasts one Update: the next one turns it into Up and frees the finger slot.
		if (m_TouchState == E_TouchState.Down)
		{
			m_TouchState = E_TouchState.Up;
			m_TouchId = -1;
		}

		foreach (Touch touch in Input.touches)
		{
			ProcessTouch(touch.phase, touch.fingerId, touch.position, deltaTime);
		}
	}

	public override Vector2 GetLeftInputDir()
	{
		return m_AxisInput;
	}
	
	public override Vector2 GetRightInputDir()
	{
		return m_AxisInput;
	}

	public override bool IsAnyButtonDown()
	{
		return m_TouchState == E_TouchState.Down;
	}

	public override bool IsAnyButtonHeldDown()
	{
		return m_TouchState == E_TouchState.HeldDown;
	}

	public override bool IsAnyButtonUp()
	{
		return m_TouchState == E_TouchState.Up;
	}

	public override bool IsButtonDown(E_Button button)
	{
		return IsAnyButtonDown();
	}
	
	public override bool IsButtonHeldDown(E_Button button)
	{
		return IsAnyButtonHeldDown();
	}
	
	public override bool IsButtonUp(E_Button button)
	{
		return IsAnyButtonUp();
	}

	protected void ProcessTouch(TouchPhase phase, int fingerId, Vector2 screenPos, float deltaTime)
	{
		switch (phase)
		{
		case TouchPhase.Began:
			if (m_TouchId == -1)
			{
				m_TouchId = fingerId;
				m_TouchHoldTimer = m_TouchHoldDelay;
			}
			break;

		case TouchPhase.Moved:
		case TouchPhase.Stationary:
			if (fingerId == m_TouchId)
			{
				m_TouchHoldTimer -= deltaTime;
				if (m_TouchHoldTimer <= 0)
				{
					m_TouchState = E_TouchState.HeldDown;

					// set axis
					float axisX = 2.0f * screenPos.x / Screen.width - 1;
					// axisX maps screen x to -1..1; up to 0.4 from centre gives the slow value,
					// 0.75 or more the fast value, and between them it is linear. Example: 0.575
					// gives a coefficient of 0.5, halfway between.
					float axisSign = Mathf.Sign(axisX);
					axisX = Mathf.Abs(axisX);

					float speed;
					if (axisX <= m_MinSpeedPosition)
					{
						speed = INPUT_AXIS_VALUE_SLOW;
					}
					else if (axisX >= m_MaxSpeedPosition)
					{
						speed = INPUT_AXIS_VALUE_FAST;
					}
					else
					{
						float speedCoeff = (axisX - m_MinSpeedPosition) / (m_MaxSpeedPosition - m_MinSpeedPosition);
						speed = INPUT_AXIS_VALUE_SLOW + speedCoeff * (INPUT_AXIS_VALUE_FAST - INPUT_AXIS_VALUE_SLOW);
					}

					m_AxisInput.x = speed * axisSign;
				}
			}
			break;

		case TouchPhase.Ended:
		case TouchPhase.Canceled:
			if (fingerId == m_TouchId)
			{
				if (m_TouchState == E_TouchState.HeldDown)
				{
					m_TouchState = E_TouchState.Up;
					m_TouchId = -1;
				}
				else
				{
					m_TouchState = E_TouchState.Down;
				}
			}
			break;
		}
	}
}
