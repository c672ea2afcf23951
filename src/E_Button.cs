using UnityEngine;

// http://wiki.unity3d.com/index.php/Xbox360Controller
// There is some mapping issues with D-pad left and right on Windows, causing it to be interpreted as joystick axis. 
// (Should be "JoystickButton5" and "JoystickButton6" in the Horizontal (and interchangeable Submit, Jump) axes, as per standard mapping.)
//
//Following are the axes on an Xbox360 controller.
//
//Left analog stick (X-axis) - Horizontal
//Left analog stick (Y-axis) - Vertical
//Right analog stick (X-axis) - JoystickThrottle
//Right analog stick (Y-axis) - JoystickRotate
//Left trigger - JoystickHat2Vertical
//Right trigger - JoystickHat2Horizontal
//D-pad (X-axis) - JoystickHatHorizontal
//D-pad (Y-axis) - JoystickHatVertical
//Following are the buttons on an Xbox360 controller
//
//A Button - JoystickButton0 - Submit, "Jump", "Fire1" (Input Axes)
//B Button - JoystickButton1 - Cancel, "Fire2" (Input Axes)
//X Button - JoystickButton2 - "Fire3" (Input Axes)
//Y Button - JoystickButton3
//Start Button - JoystickButton7
//LB - JoystickButton5
//RB - JoystickButton6

public enum E_Button
{
	A = 0,
	B,
	X,
	Y,
	LB,
	RB,

	/// <summary>
	/// Count of buttons; values 0 to 5 follow the order A, B, X, Y, LB, RB.
	/// </summary>
	_COUNT
}
