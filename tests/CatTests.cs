/*
 * Each test plays the example scene through the Play helpers. Play.StartGame sets up a fresh game,
 * Play.Find fetches objects by name, Play.Do runs scripted steps such as "press right" or "wait
 * 5", and Play.Until advances time until a condition holds or a limit in seconds runs out. The
 * tests then check the cats' states, the game variables, the playing audio sources and the
 * dialogue text. Some tests call Cat methods directly, such as OnCaught, SetState, StartFollowing
 * and JumpToTarget, to set up a case without walking the player through the scene.
 */
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Catching, cat behaviour, follow slots and delivering, through the example's scene.
/// </summary>
public class CatTests
{
	/// <summary>
	/// Gives the cat's bearing from the player in degrees, taken from the player's facing and
	/// folded into ±180, so 180 or -180 means straight behind. Atan(d.x / d.z) only spans ±90, so
	/// 180 is added when the cat lies toward -z. For example, d = (0, 0, -3) with the player at yaw
	/// 0 gives Atan(0) = 0, plus 180, which is 180.
	/// </summary>
	static float AngleBehind(Transform cat)
	{
		Transform player = GameManager.ms_Instance.m_Player.transform;
		Vector3 d = cat.position - player.position;
		return MathHelpers.NormalizeAngle180(Mathf.Atan(d.x / d.z) * Mathf.Rad2Deg + (d.z < 0 ? 180 : 0) - player.eulerAngles.y);
	}

	[Fact]
	public void TouchingAnIdleCatCatchesItWithItsPickupLineAndAMeow()
	{
		Play.StartGame();
		Cat cat = Play.Find<Cat>("Cat1");
		Play.Do("press right");
		Input.SetKey("right", true);
		// Holding right walks the player into Cat1, which counts as touching it. The key must be
		// released afterwards, or the player keeps moving in later steps.
		Assert.True(Play.Until(() => cat.m_State == Cat.E_State.Follow, 3));
		Input.SetKey("right", false);
		Assert.True(Play.Find<AudioSource>("Meow1").isPlaying || Play.Find<AudioSource>("Meow2").isPlaying);
		Assert.Equal(1, Play.Variable(GameVariables.E_Var.NUM_CATS));
		Assert.Equal(1, Play.Variable(GameVariables.E_Var.NUM_CATS_CAUGHT));
		Assert.True(Play.Player.m_FreezeMotion);
		Play.Do("wait 5");
		// The scene has three cats, Cat1 to Cat3, so catching one leaves 2 lost in the message.
		Assert.Equal("Meow! 2 of us were still lost.", Play.Find<TMP_Text>("Text").text);
		Vector3 where = cat.transform.position;
		// Space dismisses the catch dialogue, which is what lifts the player's freeze.
		Play.Do("press space", "wait 0.1");
		Assert.False(Play.Player.m_FreezeMotion);
		Play.Do("press right", "hold right 1", "wait 1");
		// The following cat keeps between about 3 and 5 units from the player. The NotEqual check
		// proves that it moved to get there rather than staying put.
		Assert.InRange(Vector3.Distance(cat.transform.position, Play.Player.transform.position), 2.9f, 5.1f);
		Assert.NotEqual(where, cat.transform.position);

		// Only an idle cat is caught: neither this following one again nor a locked one.
		Cat locked = Play.Find<Cat>("Cat3");
		locked.SetState(Cat.E_State.Locked);
		cat.OnCaught();
		locked.OnCaught();
		// Both values are checked in one tuple: the locked cat keeps its state, and the catch
		// count is still 1 after both calls.
		Assert.Equal((Cat.E_State.Locked, 1), (locked.m_State, Play.Variable(GameVariables.E_Var.NUM_CATS_CAUGHT)));
	}

	[Fact]
	public void CatSitsWalksCappedJumpsOntoItsTargetAndLocksItsColliders()
	{
		Play.StartGame();
		Cat cat = Play.Find<Cat>("Cat3");
		Assert.True(cat.IsSitting());
		cat.SetState(Cat.E_State.Locked);
		Assert.False(cat.GetComponent<SphereCollider>().enabled);
		float yaw = cat.m_Visuals.eulerAngles.y;
		cat.StartFollowing(GameManager.ms_Instance.m_Player.transform, 4, 180, 1, true);
		Vector3 start = cat.transform.position;
		Runner.Frames(0.02f);
		// The root faces the player at once, 18° off; its visuals turn from where they were, at 400 deg/s.
		Assert.True(cat.transform.eulerAngles.y - yaw > 18);
		Assert.Equal(400 / 60f, MathHelpers.NormalizeAngle180(cat.m_Visuals.eulerAngles.y - yaw), 2);
		Assert.True(cat.IsWalking());
		Assert.InRange(Vector3.Distance(start, cat.transform.position), 0.39f, 0.41f);
		Assert.Equal(1, cat.GetComponentInChildren<Animator>().GetFloat("forward"), 3);
		Assert.True(Play.Until(() => cat.IsSitting(), 3));
		Assert.Equal(0, MathHelpers.NormalizeAngle180(cat.m_Visuals.eulerAngles.y - cat.transform.eulerAngles.y), 1);

		// A following cat holds its crouch, not pulled toward its slot, now farther away.
		cat.StartFollowing(GameManager.ms_Instance.m_Player.transform, 8, 180, 1, true);
		Vector3 target = cat.transform.position + new Vector3(4, 1, 3);
		cat.JumpToTarget(target);
		Vector3 crouch = cat.transform.position;
		Runner.Frames(0.1f);
		// For 0.1 seconds the crouching cat does not move at all, even though its follow slot is
		// now 8 units away.
		Assert.Equal(crouch, cat.transform.position);
		float top = 0;
		Assert.True(Play.Until(() => { top = Mathf.Max(top, cat.transform.position.y); return cat.m_State == Cat.E_State.Locked; }, 5));
		Assert.Equal(target, cat.transform.position);
		// The target is only 1 unit above the start, so a peak above 2.5 shows that the jump arcs
		// upward on its way to the target.
		Assert.True(top > 2.5f);
		cat.StopFollowing();

		cat.SetState(Cat.E_State.Idle);
		// Going back to Idle turns the sphere collider on again, so the cat can be caught once
		// more.
		Assert.True(cat.GetComponent<SphereCollider>().enabled);
	}

	[Fact]
	public void CaughtCatsFanOutBehindThePlayerOnAlternateSides()
	{
		Play.StartGame();
		foreach (string name in new[] { "Cat1", "Cat2", "Cat3" })
			Play.Find<Cat>(name).OnCaught();
		Play.Do("wait 6", "press space", "wait 2");
		// The first cat sits straight behind, at ±180. The second sits 22.5° to one side, at
		// 157.5. The third sits 45° to the other side, at -135. So each slot alternates sides and
		// widens the fan.
		Assert.Equal(180, Mathf.Abs(AngleBehind(Play.Find<Cat>("Cat1").transform)), 1);
		Assert.Equal(157.5f, AngleBehind(Play.Find<Cat>("Cat2").transform), 1);
		Assert.Equal(-135, AngleBehind(Play.Find<Cat>("Cat3").transform), 1);
	}

	[Fact]
	public void FollowingCatsEnteringHomeAreDeliveredAndTheEndingStarts()
	{
		Play.StartGame();
		Play.Do(Play.CatchNextCat);
		Play.Do(Play.CatchNextCat);
		SpellManager.ms_Instance.UnlockSpell("Wind");
		// Only following cats are delivered: an idle one at home's edge, out of the player's reach, is not.
		Cat idle = Play.Find<Cat>("Cat3");
		// Puts the idle cat 4 units from home, where the player does not reach it, so only its
		// state decides whether it is delivered.
		idle.transform.position = Play.Find<CatDelivery>("CatHome").transform.position + new Vector3(0, 0, -4);
		Play.GoTo(6);
		Play.Do("wait 2");
		Assert.Equal(Cat.E_State.Idle, idle.m_State);
		// Two cats were caught with CatchNextCat, so exactly those two count as delivered.
		Assert.Equal(2, CatManager.ms_Instance.GetNumCatsDelivered());
		Assert.Equal(Cat.E_State.Delivered, Play.Find<Cat>("Cat1").m_State);
		AudioSource purr = Play.Find<AudioSource>("CatPurr");
		Assert.True(purr.isPlaying);
		Assert.Equal(1, purr.volume);
		Assert.True(Play.Find<AudioSource>("MusicEnding").isPlaying);
		Assert.True(Play.Player.m_FreezeMotion);
		Assert.False(Play.Shown("SpellWind"));
		Assert.False(PointOfInterestManager.ms_Instance.m_Active);
		Play.Do("wait 5");
		Assert.Equal("They are home! Thank you, wizard.", Play.Find<TMP_Text>("Text").text);
		Play.GoTo(2);
		Play.Do("wait 0.1");
		// After GoTo(2) the purr is expected below its full volume of 1, but still at least half.
		Assert.InRange(purr.volume, 0.5f, 0.95f);
	}
}
