/*
 * Reads two named input axes each update and zeroes the stick vector when its clamped length is
 * under the dead zone; otherwise it keeps the direction and maps lengths from the dead zone up to
 * one onto zero to one.
 */
using UnityEngine;

public class GamePadAxisFilter : AxisFilter
{
    const float m_DeadZone = 0.5f;
    const float m_SnapZone = 0.0f;
    const float m_MinValue = 0.0f;

    public GamePadAxisFilter(string axisX, string axisY) : base(axisX, axisY) { }

    public override void Update(float deltaTime)
    {
        m_Input = Vector2.zero;
        // A null axis name leaves that component at zero.
        if (m_AxisX != null) { m_Input.x = Input.GetAxis(m_AxisX); }
        if (m_AxisY != null) { m_Input.y = Input.GetAxis(m_AxisY); }
        m_Input = FilterAxisInput(m_Input);
    }

    Vector2 FilterAxisInput(Vector2 stickInput)
    {
        Vector2 filteredInput = stickInput;

        // Ps4 controller tweaks
        if (Mathf.Abs(filteredInput.x) < m_MinValue) filteredInput.x = 0.0f;
        if (Mathf.Abs(filteredInput.y) < m_MinValue) filteredInput.y = 0.0f;

        // Magnitude and dead zones
        var magnitude = filteredInput.magnitude;
        var normalizedInputMagnitude = Mathf.Clamp01(magnitude);

        if (normalizedInputMagnitude == 0 || normalizedInputMagnitude < m_DeadZone)
        {
            return Vector2.zero;
        }

        // For example, a stick length of 0.75 scales to (0.75 - 0.5) / 0.5 = 0.5, and a length of
        // 1 or more scales to 1.
        Vector2 normalizedFilteredInput = (filteredInput / magnitude) * Mathf.Max(0.0f, (normalizedInputMagnitude - m_DeadZone) / (1.0f - m_DeadZone));

        return normalizedFilteredInput;
    }
}
