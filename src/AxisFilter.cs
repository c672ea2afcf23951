/*
 * Base for axis filters: holds two input axis names and the vector that subclasses compute in
 * Update.
 */
using UnityEngine;

public class AxisFilter
{
	protected string	m_AxisX;
	protected string	m_AxisY;

	protected Vector2	m_Input;

	protected AxisFilter(string axisX, string axisY)
	{
		m_AxisX = axisX;
		m_AxisY = axisY;
	}

	public Vector2 GetInput()
	{
		return m_Input;
	}
	
	public virtual void Update(float deltaTime)
	{
	}
}
