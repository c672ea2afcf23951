/*
 * Turns raw keyboard axis readings into stepped values, handling X and Y alike and skipping an
 * axis whose name is null. A fresh press gives the slow value, and a press in the same direction
 * soon after a release gives the fast value. After release the output lingers until the repeat
 * window runs out, then drops to zero.
 */
using UnityEngine;

public class KeyboardAxisFilter : AxisFilter
{
	/// <summary>
	/// Seconds after a release during which a new press in the same direction counts as a repeat,
	/// and how long the output lingers after release.
	/// </summary>
	const float	m_RepeatMaxTime	= 0.1f;
	
	Vector2		m_LastInput		= Vector2.zero;
	Vector2		m_RepeatDir		= Vector2.zero;
	Vector2		m_RepeatTimer	= Vector2.zero;

	public KeyboardAxisFilter(string axisX, string axisY) : base(axisX, axisY)
	{
	}

	public override void Update(float deltaTime)
	{
		if (null != m_AxisX)
		{
			if (m_RepeatTimer.x > 0)
			{
				m_RepeatTimer.x -= deltaTime;
				if (m_RepeatTimer.x <= 0)
				{
					m_Input.x = 0;
				}
			}
			float axisX = Input.GetAxis(m_AxisX);
			if (Mathf.Abs(axisX) > 0)
			{
				float axisSign = Mathf.Sign(axisX);
				if (0 == m_LastInput.x)
				{
					// Example: press right, release, then press right again within 0.1 s; the
					// timer is still positive with direction +1, so the fast value is used.
					if (m_RepeatTimer.x > 0 && m_RepeatDir.x == axisSign)
					{
						m_Input.x = ControllerInfo.INPUT_AXIS_VALUE_FAST * axisSign;
					}
					else
					{
						m_Input.x = ControllerInfo.INPUT_AXIS_VALUE_SLOW * axisSign;
					}
				}
				else if (Mathf.Sign(m_LastInput.x) != axisSign)
				{
					// Reversing while still held keeps the current magnitude but flips its sign.
					m_Input.x = Mathf.Abs(m_Input.x) * axisSign;
				}
				m_RepeatTimer.x = 0;
			}
			else
			{
				if (Mathf.Abs(m_LastInput.x) > 0)
				{
					m_RepeatTimer.x = m_RepeatMaxTime;
					m_RepeatDir.x = Mathf.Sign(m_LastInput.x);
				}
			}
			m_LastInput.x = axisX;
		}

		if (null != m_AxisY)
		{
			if (m_RepeatTimer.y > 0)
			{
				m_RepeatTimer.y -= deltaTime;
				if (m_RepeatTimer.y <= 0)
				{
					m_Input.y = 0;
				}
			}
			float axisY = Input.GetAxis(m_AxisY);
			if (Mathf.Abs(axisY) > 0)
			{
				float axisSign = Mathf.Sign(axisY);
				if (0 == m_LastInput.y)
				{
					if (m_RepeatTimer.y > 0 && m_RepeatDir.y == axisSign)
					{
						m_Input.y = ControllerInfo.INPUT_AXIS_VALUE_FAST * axisSign;
					}
					else
					{
						m_Input.y = ControllerInfo.INPUT_AXIS_VALUE_SLOW * axisSign;
					}
				}
				else if (Mathf.Sign(m_LastInput.y) != axisSign)
				{
					m_Input.y = Mathf.Abs(m_Input.y) * axisSign;
				}
				m_RepeatTimer.y = 0;
			}
			else
			{
				if (Mathf.Abs(m_LastInput.y) > 0)
				{
					m_RepeatTimer.y = m_RepeatMaxTime;
					m_RepeatDir.y = Mathf.Sign(m_LastInput.y);
				}
			}
			m_LastInput.y = axisY;
		}
	}

}
