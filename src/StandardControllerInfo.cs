/*
 * ControllerInfo driven by Unity key names and optional axis filters. Update advances both
 * filters, whose vectors become the left and right directions, and button queries test the names
 * in m_ActionButtons. A null filter gives a zero vector, and a null array or entry reads as not
 * pressed.
 */
using UnityEngine;

public class StandardControllerInfo : ControllerInfo
{
	public AxisFilter m_LeftAxis;
	public AxisFilter m_RightAxis;

	/// <summary>
	/// One key name per E_Button, indexed by its integer value; names must be accepted by
	/// Input.GetKey, and a null entry leaves that button unbound.
	/// </summary>
	public string[] m_ActionButtons = new string[(int)E_Button._COUNT];

	/// <summary>
	/// Filters compute their vectors in Update, so this has to run each frame before directions are
	/// read.
	/// </summary>
	public override void Update(float deltaTime)
	{
		if (null != m_LeftAxis)
		{
			m_LeftAxis.Update(deltaTime);
		}
		if (null != m_RightAxis)
		{
			m_RightAxis.Update(deltaTime);
		}
	}

	public override Vector2 GetLeftInputDir()
	{
		if (null != m_LeftAxis)
		{
			return m_LeftAxis.GetInput();
		}
		return Vector2.zero;
	}
	
	public override Vector2 GetRightInputDir()
	{
		if (null != m_RightAxis)
		{
			return m_RightAxis.GetInput();
		}
		return Vector2.zero;
	}
	
	public override bool IsAnyButtonDown()
	{
		return null != m_ActionButtons && IsButtonDownInternal(m_ActionButtons);
	}

	public override bool IsAnyButtonHeldDown()
	{
		return null != m_ActionButtons && IsButtonHeldDownInternal(m_ActionButtons);
	}

	public override bool IsAnyButtonUp()
	{
		return null != m_ActionButtons && IsButtonUpInternal(m_ActionButtons);
	}

	public override bool IsButtonDown(E_Button button)
	{
		return null != m_ActionButtons && IsButtonDownInternal(m_ActionButtons[(int)button]);
	}

	public override bool IsButtonHeldDown(E_Button button)
	{
		return null != m_ActionButtons && IsButtonHeldDownInternal(m_ActionButtons[(int)button]);
	}

	public override bool IsButtonUp(E_Button button)
	{
		return null != m_ActionButtons && IsButtonUpInternal(m_ActionButtons[(int)button]);
	}

	bool IsButtonDownInternal(string button)
	{
		return null != button && Input.GetKeyDown(button);
	}

	/// <summary>
	/// Stops at the first key pressed this frame; the held and released variants below work the
	/// same way.
	/// </summary>
	bool IsButtonDownInternal(string[] buttons)
	{
		foreach (string button in buttons)
		{
			if (IsButtonDownInternal(button))
			{
				return true;
			}
		}
		return false;
	}

	bool IsButtonHeldDownInternal(string button)
	{
		return null != button && Input.GetKey(button);
	}

	bool IsButtonHeldDownInternal(string[] buttons)
	{
		foreach (string button in buttons)
		{
			if (IsButtonHeldDownInternal(button))
			{
				return true;
			}
		}
		return false;
	}

	bool IsButtonUpInternal(string button)
	{
		return null != button && Input.GetKeyUp(button);
	}

	bool IsButtonUpInternal(string[] buttons)
	{
		foreach (string button in buttons)
		{
			if (IsButtonUpInternal(button))
			{
				return true;
			}
		}
		return false;
	}
}
