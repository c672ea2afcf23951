/*
 * Defines a do-nothing base controller whose virtual queries report no direction and no button
 * activity. Subclasses override the queries they support, and Update receives the frame's delta
 * time so stateful input can be advanced before it is queried.
 */
using UnityEngine;

public class ControllerInfo
{
    public const float INPUT_AXIS_VALUE_SLOW = 0.5f;
    public const float INPUT_AXIS_VALUE_FAST = 1.0f;

    public ControllerInfo()
    {

    }

    public virtual void Update(float deltaTime)
    {
    }

    public virtual Vector2 GetLeftInputDir()
    {
        return Vector2.zero;
    }

    public virtual Vector2 GetRightInputDir()
    {
        return Vector2.zero;
    }

    public virtual bool IsAnyButtonDown()
    {
        return false;
    }

    public virtual bool IsAnyButtonHeldDown()
    {
        return false;
    }

    public virtual bool IsAnyButtonUp()
    {
        return false;
    }

    public virtual bool IsButtonDown(E_Button button)
    {
        return false;
    }

    public virtual bool IsButtonHeldDown(E_Button button)
    {
        return false;
    }

    public virtual bool IsButtonUp(E_Button button)
    {
        return false;
    }
}
