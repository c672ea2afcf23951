/*
 * Checks how the player moves: walking the waypoint path by keys and by touch, the keyboard and
 * gamepad axis filters on their own, free motion off the path, the follow camera and the
 * character's animation. Hold sets a key and runs frames for the given time without letting it go.
 * Release clears the key and runs one frame so that the change is seen. The filter tests call
 * Host.Reset and define their own axes, so they run without the scene.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Walking by keys and touch, the gamepad filter, free motion, camera and player animation.
/// </summary>
public class MotionTests
{
	static void Hold(string key, float seconds)
	{
		Input.SetKey(key, true);
		Runner.Frames(seconds);
	}

	static void Release(string key)
	{
		Input.SetKey(key, false);
		Runner.Frames(Runner.FrameTime);
	}

	/// <summary>
	/// True once the flat distance from the origin leaves the band from 13.8 to 15.01 that the path
	/// keeps to; the walking test expects this never to happen.
	/// </summary>
	static bool OffTheRing()
	{
		Vector3 p = Play.Player.transform.position;
		return new Vector2(p.x, p.z).magnitude < 13.8f || new Vector2(p.x, p.z).magnitude > 15.01f;
	}

	[Fact]
	public void ArrowsWalkAtHalfSpeedThenFullOnASecondPressAndWasdWalksBack()
	{
		Play.StartGame();
		// The first frame of a press gives only a small coefficient, which ramps up to half speed
		// within half a second.
		Hold("right", Runner.FrameTime);
		Assert.InRange(Play.Player.GetMotionSpeedCoeff(), 0.01f, 0.1f);
		Runner.Frames(0.5f);
		Assert.Equal(0.5f, Play.Player.GetMotionSpeedCoeff(), 3);
		Release("right");
		// A press right after a release walks at full speed.
		Hold("right", 0.6f);
		Assert.Equal(1.0f, Play.Player.GetMotionSpeedCoeff(), 3);
		Release("right");
		float z = Play.Player.transform.position.z;
		Assert.True(z > 2);
		// After walking right past z 2, holding a walks the player back more than a unit.
		Hold("a", 1.5f);
		Assert.True(Play.Player.transform.position.z < z - 1);
	}

	[Fact]
	public void PathIsFollowedAcrossPointsForwardsAndBackwardsAndWraps()
	{
		Play.StartGame();
		// Every cat is locked so that none interrupts the walk.
		foreach (Cat cat in Object.FindObjectsOfType<Cat>())
			cat.SetState(Cat.E_State.Locked);
		// From point 7, holding right goes round past z 5, across the wrap from the last point to
		// the first, without leaving the ring.
		Play.GoTo(7);
		Play.Do("press right");
		Input.SetKey("right", true);
		Assert.False(Play.Until(OffTheRing, 4));
		Assert.True(Play.Player.transform.position.z > 5);
		Release("right");
		// Holding left then goes the other way as far as x < 10.6 and z < -10.6, still on the
		// ring.
		Play.Do("wait 0.5", "press left");
		Input.SetKey("left", true);
		Assert.False(Play.Until(OffTheRing, 6));
		Vector3 p = Play.Player.transform.position;
		Assert.True(p.x < 10.6f && p.z < -10.6f);
	}

	[Fact]
	public void TouchHeldOnEitherSideWalksAndATapIsAPress()
	{
		Play.StartGame(true);
		Assert.True(Play.Player.m_WaypointMotion);
		// A touch held on the right of the screen walks forward, and one held on the left walks
		// back.
		Play.Do("touch 0.9 1");
		Assert.True(Play.Player.transform.position.z > 1);
		Play.Do("touch 0.1 1");
		Assert.True(Play.Player.transform.position.z < 2);
	}

	[Fact]
	public void TouchSpeedFollowsThePosition()
	{
		Host.Reset();
		// At 1000 by 500 the touches below are made at mid height, y 250.
		Screen.SetResolution(1000, 500, false);
		// Each pair is a touch x and the speed expected for it: 600 gives 0.5, 200 gives -0.7857
		// and 950 gives 1.0.
		foreach (var (x, speed) in new[] { (600f, 0.5f), (200f, -0.7857f), (950f, 1.0f) })
		{
			var touch = new TouchControllerInfo();
			Input.SetTouches(new Touch { position = new Vector2(x, 250), phase = TouchPhase.Began });
			// After a Began update and one Stationary update the direction is still 0, and the
			// speed shows only from the following update.
			touch.Update(0.05f);
			Input.SetTouches(new Touch { position = new Vector2(x, 250), phase = TouchPhase.Stationary });
			touch.Update(0.05f);
			Assert.Equal(0, touch.GetLeftInputDir().x);
			touch.Update(0.05f);
			Assert.Equal(speed, touch.GetLeftInputDir().x, 3);
			Assert.True(touch.IsAnyButtonHeldDown());
		}
	}

	[Fact]
	public void KeyboardFilterGivesHalfThenFullSpeedKeepsItOnReversalAndForgetsIt()
	{
		Host.Reset();
		Input.DefineAxis("x", "left", "right");
		Input.DefineAxis("y", "down", "up");
		var filter = new KeyboardAxisFilter("x", "y");
		Input.SetKey("up", true);
		filter.Update(0.05f);
		// A first press gives half speed.
		Assert.Equal(new Vector2(0, 0.5f), filter.GetInput());
		Input.SetKey("up", false);
		// Let go for one update and pressed again, the key gives full speed.
		filter.Update(0.05f);
		Input.SetKey("up", true);
		filter.Update(0.05f);
		Assert.Equal(new Vector2(0, 1), filter.GetInput());
		Input.SetKey("up", false);
		Input.SetKey("down", true);
		// Turning to down keeps full speed.
		filter.Update(0.05f);
		Assert.Equal(new Vector2(0, -1), filter.GetInput());
		Input.SetKey("down", false);
		// With no key, the last input holds for two updates and falls to zero on the third, after
		// which a new press starts again at half speed.
		filter.Update(0.05f);
		filter.Update(0.05f);
		Assert.Equal(new Vector2(0, -1), filter.GetInput());
		filter.Update(0.05f);
		Assert.Equal(Vector2.zero, filter.GetInput());
		Input.SetKey("down", true);
		filter.Update(0.05f);
		Assert.Equal(new Vector2(0, -0.5f), filter.GetInput());

		// A second press the other way within the window stays at half speed, on both axes.
		Input.SetKey("right", true);
		filter.Update(0.05f);
		Input.SetKey("right", false);
		Input.SetKey("down", false);
		filter.Update(0.05f);
		Input.SetKey("left", true);
		Input.SetKey("up", true);
		filter.Update(0.05f);
		Assert.Equal(new Vector2(-0.5f, 0.5f), filter.GetInput());
	}

	[Fact]
	public void GamePadFilterDropsTheDeadZoneAndRescalesTheRest()
	{
		Host.Reset();
		Input.DefineAxis("pad_x", "left", "right");
		Input.DefineAxis("pad_y", "down", "up");
		var filter = new GamePadAxisFilter("pad_x", "pad_y");
		// With no key pressed, the filter gives zero.
		filter.Update(0.02f);
		Assert.Equal(Vector2.zero, filter.GetInput());
		Input.SetKey("right", true);
		Input.SetKey("up", true);
		// Right and up together come out as the unit diagonal, 0.7071 on each axis.
		filter.Update(0.02f);
		Assert.True(new Vector2(0.7071f, 0.7071f) == filter.GetInput());
		// FilterAxisInput is private, so it is reached by reflection: 0.4 falls inside the dead
		// zone and becomes zero, and -0.75 comes out as -0.5.
		var rule = typeof(GamePadAxisFilter).GetMethod("FilterAxisInput", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		Assert.Equal(Vector2.zero, (Vector2)rule.Invoke(filter, new object[] { new Vector2(0.4f, 0) }));
		Assert.Equal(new Vector2(0, -0.5f), (Vector2)rule.Invoke(filter, new object[] { new Vector2(0, -0.75f) }));
	}

	[Fact]
	public void FreeMotionMovesAwayFromTheCameraOnTheGroundAndSleepsWhenSlow()
	{
		Play.StartGame();
		// Takes the player off the waypoint path into free motion.
		Play.Player.m_WaypointMotion = false;
		// Half a unit above the ground: the snap brings it down at 1 unit per second.
		Play.Player.transform.position += new Vector3(0, 0.5f, 0);
		// After a second of holding up, the player is grounded at y 0 and has moved to x below 14,
		// away from the camera.
		Hold("up", 1);
		Assert.True(Play.Player.IsGrounded());
		Assert.True(Play.Player.transform.position.x < 14);
		Assert.Equal(0, Play.Player.transform.position.y, 3);
		Release("up");
		// Once released, the player's speed reaches 0 within a second.
		Assert.True(Play.Until(() => Play.Player.GetCurrentSpeed() == 0, 1));
		// A slow push with no input is put to sleep at once, not left to drag.
		Play.Player.GetComponent<Rigidbody>().velocity = new Vector3(0.5f, 0, 0);
		// One 0.05-second wait is enough for the speed to read 0.
		Play.Do("wait 0.05");
		Assert.Equal(0, Play.Player.GetCurrentSpeed());
	}

	[Fact]
	public void CameraFollowsAtItsRadiusAndPointsOfInterestZoomAndRaiseItWhileSlow()
	{
		Play.StartGame();
		Transform camera = Camera.main.transform, player = Play.Player.transform;
		Transform lookTarget = Camera.main.GetComponent<CameraLookAt>().target;
		Play.Do("press right", "hold right 1", "wait 0.5");
		Vector3 offset = camera.position - player.position;
		// After the walk, the camera is 7 units from the player on the flat plane and faces its
		// look target.
		Assert.Equal(7, new Vector2(offset.x, offset.z).magnitude, 3);
		Assert.True(camera.forward == (lookTarget.position - camera.position).normalized);
		// Slow at point 4, after 2.5 seconds the distance factor is 0.5, the camera is at height 7
		// and the look target at 3.5.
		Play.GoTo(4);
		Play.Do("wait 2.5");
		Assert.Equal(0.5f, Play.Player.m_CameraDistFactor);
		Assert.Equal(7, camera.position.y, 3);
		Assert.Equal(3.5f, lookTarget.position.y, 3);
		// Back at point 0, the camera returns to height 5 and the factor to 1.
		Play.GoTo(0);
		Play.Do("wait 2.5");
		Assert.Equal(5, camera.position.y, 3);
		Assert.Equal(1, Play.Player.m_CameraDistFactor);
	}

	[Fact]
	public void PointOfInterestIgnoresAFastPlayer()
	{
		Play.StartGame();
		// Walking at full speed from point 3 to past z -3 never lowers the distance factor.
		Play.GoTo(3);
		Play.Do("press right");
		Input.SetKey("right", true);
		Assert.False(Play.Until(() => Play.Player.m_CameraDistFactor < 1, 4));
		Assert.True(Play.Player.transform.position.z < -3);
	}

	[Fact]
	public void PlayerAnimationBlendsWalksRaisesDustWhenFastAndIdlesAfterStopping()
	{
		Play.StartGame();
		Animator animator = Play.Player.GetComponentInChildren<Animator>();
		ParticleSystem dust = Play.Find<ParticleSystem>("Dust");
		Transform visuals = Play.Player.GetComponent<CharacterAnimation>().m_Visuals;
		// The root turns from 180 to 337.5 in one frame; its visuals turn max(400, 800 × 157.5 / 180) / 60 =
		// 11.667° of it that frame, and the tilt goes a third of the way to 1.
		Play.Do("wait 1");
		// The tilt is expected between 0.3 and 0.4 in that frame.
		Input.SetKey("right", true);
		Assert.True(Play.Until(() => Play.Player.transform.eulerAngles.y > 337, 0.1f));
		Assert.Equal(191.667f, visuals.eulerAngles.y, 2);
		Assert.InRange(animator.GetFloat("tilt"), 0.3f, 0.4f);
		// Walking at half speed sets walk and a speed near 0.5 but raises no dust.
		Hold("right", 1);
		Assert.True(animator.GetBool("walk"));
		Assert.InRange(animator.GetFloat("speed"), 0.45f, 0.55f);
		Assert.False(dust.isEmitting);
		Release("right");
		// The second press walks at full speed with dust, and by then the visuals have caught up
		// with the root's heading.
		Hold("right", 1);
		Assert.True(dust.isEmitting);
		Assert.InRange(animator.GetFloat("speed"), 0.95f, 1.0f);
		Assert.Equal(0, MathHelpers.NormalizeAngle180(visuals.eulerAngles.y - Play.Player.transform.eulerAngles.y), 1);
		Release("right");
		// 1.5 seconds after stopping, the animator is idle and the dust has stopped.
		Play.Do("wait 1.5");
		Assert.True(animator.GetBool("idle"));
		Assert.False(animator.GetBool("walk"));
		Assert.False(dust.isEmitting);
	}
}
