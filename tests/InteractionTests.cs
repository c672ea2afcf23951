/*
 * Exercises interactions, spells and conditions inside the running game loop, together with the
 * freeze counting they all rely on. The helpers add what the scene lacks. Talk builds a trigger
 * sphere whose Interaction speaks a DialogLine at the Mentor's anchor, Cast clicks a spell button
 * and waits out the cast, and Bubble reads the shown speech text. Most tests move the player with
 * Play.GoTo and wait a frame before asserting, so that trigger enters and exits have run. The
 * condition test builds its objects through Play.Own and doesn't use the scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Interactions, spells, conditions and the freeze counting they rest on.
/// </summary>
public class InteractionTests
{
	/// <summary>
	/// Gives null when no object named Text exists, which is how the tests check that no bubble is
	/// open.
	/// </summary>
	static string Bubble() => Play.Find<TMP_Text>("Text")?.text;

	/// <summary>
	/// Builds a talking spot at the given position whose only action is one dialog line at the
	/// Mentor's anchor.
	/// </summary>
	static void Talk(string name, Vector3 position, string text)
	{
		var go = new GameObject(name);
		// The object stays inactive until the last line, so the added components wake only after
		// their icon, anchor and text are set.
		go.SetActive(false);
		go.transform.position = position;
		var sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		// A radius of 5 lets each spot overlap the player standing on the nearby path point.
		sphere.radius = 5;
		var interaction = go.AddComponent<Interaction>();
		interaction.m_Icon = new GameObject(name + "Icon");
		var line = go.AddComponent<Action.DialogLine>();
		line.m_DialogAnchor = Play.Find<DialogAnchor>("Mentor");
		line.m_Text = text;
		interaction.m_Action = line;
		go.SetActive(true);
	}

	/// <summary>
	/// The 3.1-second wait is just over the cast freeze, which the spell test shows still holding
	/// at 2.9 seconds and released by 3.1.
	/// </summary>
	static void Cast(string spell) => Play.Do("click Spell" + spell, "wait 3.1");

	[Fact]
	public void MentorShowsItsIconWhenItsConditionsHoldAndTalksOnAPressTillLeft()
	{
		Play.StartGame();
		// Before any cat is caught the Mentor's conditions fail, so standing at point 3 doesn't
		// show its icon.
		Play.GoTo(3);
		Play.Do("wait 0.1");
		Assert.False(Play.Shown("MentorIcon"));
		Play.GoTo(0);
		// Catching one cat at point 0 makes the conditions hold on the return to point 3.
		Play.Do(Play.CatchNextCat);
		Play.GoTo(3);
		Play.Do("wait 0.1");
		Assert.True(Play.Shown("MentorIcon"));
		// While the line is open the icon hides and the player is frozen; the bubble's text also
		// fills in the 1 found and the 1 left.
		Play.Do("press space", "wait 6");
		Assert.Equal("Well done! <color=#ffcc00>1</color> found, 1 to go.", Bubble());
		Assert.False(Play.Shown("MentorIcon"));
		Assert.True(Play.Player.m_FreezeMotion);
		// Closing the line unfreezes the player and shows the icon again, because the player is
		// still in range.
		Play.Do("press space", "wait 0.1");
		Assert.Null(Bubble());
		Assert.False(Play.Player.m_FreezeMotion);
		Assert.True(Play.Shown("MentorIcon"));
		// A second talk opens, and walking away to point 0 closes the open bubble.
		Play.Do("press space", "wait 1");
		Assert.NotNull(Bubble());
		Play.GoTo(0);
		Play.Do("wait 0.1");
		Assert.Null(Bubble());
	}

	[Fact]
	public void NearestInteractionTakesThePressButNoneStartsWhileThePlayerIsFrozen()
	{
		Play.StartGame();
		// Three spots sit 3, 1 and 2 units from point 6, and all of them overlap the player there.
		Vector3 point = WaypointManager.ms_Instance.m_Waypoints.GetChild(6).position;
		Talk("Far", point + new Vector3(0, 0, -3), "far");
		Talk("Near", point + new Vector3(0, 0, 1), "near");
		Talk("Middle", point + new Vector3(0, 0, 2), "middle");
		Play.GoTo(6);
		Play.Do("wait 0.1");
		// A press seen in the frame the player gets frozen starts nothing.
		Input.SetKey("space", true);
		Runner.Frames(Runner.FrameTime);
		// Space is held through one frame and the freeze comes only after it, and the key is let
		// go before the one-second wait.
		GameManager.ms_Instance.FreezePlayer();
		Input.SetKey("space", false);
		Play.Do("wait 1");
		Assert.Null(Bubble());
		// Once unfrozen, a new press goes to Near at 1 unit rather than to Middle at 2 or Far at
		// 3.
		GameManager.ms_Instance.UnfreezePlayer();
		Play.Do("wait 0.1", "press space", "wait 1");
		Assert.Equal("near", Bubble());
	}

	[Fact]
	public void UnlockedSpellShowsItsButtonAndACastFreezesAndStartsItsEffectOnce()
	{
		Play.StartGame();
		Assert.False(Play.Shown("SpellWind"));
		// One caught cat raises the count of spells that can be unlocked from 0 to 1.
		Assert.Equal(0, Play.Variable(GameVariables.E_Var.SPELLS_CAN_UNLOCK));
		Play.Do(Play.CatchNextCat);
		Assert.Equal(1, Play.Variable(GameVariables.E_Var.SPELLS_CAN_UNLOCK));
		// Unlocking Wind twice counts once: unlocked goes to 1 and the count that can be unlocked
		// falls back to 0.
		SpellManager.ms_Instance.UnlockSpell("Wind");
		SpellManager.ms_Instance.UnlockSpell("Wind");
		Play.Do("wait 0.1");
		Assert.True(Play.Shown("SpellWind"));
		Assert.Equal(1, Play.Variable(GameVariables.E_Var.SPELLS_UNLOCKED));
		Assert.Equal(0, Play.Variable(GameVariables.E_Var.SPELLS_CAN_UNLOCK));

		// The click plays the cast sound, sets the animator's spell flag, emits the effect with a
		// green of 0.8, freezes the player and locks the button.
		Play.Do("click SpellWind");
		ParticleSystem effect = Play.Player.GetComponent<CharacterAnimation>().m_SpellEffect;
		Assert.True(Play.Find<AudioSource>("SpellCast").isPlaying);
		Assert.True(Play.Player.GetComponentInChildren<Animator>().GetBool("spell"));
		Assert.True(effect.isEmitting);
		Assert.Equal(0.8f, effect.main.startColor.color.g);
		Assert.True(Play.Player.m_FreezeMotion);
		Assert.False(Play.Find<Button>("SpellWind").interactable);
		// The freeze ends between 2.9 and 3.1 seconds, and the effect stops with it.
		Play.Do("wait 2.9");
		Assert.True(Play.Player.m_FreezeMotion);
		Play.Do("wait 0.2");
		Assert.False(Play.Player.m_FreezeMotion);
		Assert.False(effect.isEmitting);

		// The wind spot answers the wind spell only.
		SpellManager.ms_Instance.UnlockSpell("Light");
		// Point 5 lies in the wind spot, so Light there plays no effect sound and the first Wind
		// cast does; after the next Wind cast the sound isn't playing.
		Play.GoTo(5);
		Play.Do("click SpellLight");
		Assert.False(Play.Find<AudioSource>("SpellEffect").isPlaying);
		Play.Do("wait 3.1", "click SpellWind");
		Assert.True(Play.Find<AudioSource>("SpellEffect").isPlaying);
		Play.Do("wait 3.1", "click SpellWind");
		Assert.False(Play.Find<AudioSource>("SpellEffect").isPlaying);

		// A scaled spot's range is around its off-centre sphere: 2 x (0, 0, 2) ahead of it.
		var spot = new GameObject("LightSpot");
		spot.SetActive(false);
		spot.transform.localScale = new Vector3(2, 2, 2);
		// The origin sits 4 units behind point 2, and at scale 2 the sphere's centre (0, 0, 2)
		// lands 4 units ahead of it, on point 2 itself.
		spot.transform.position = WaypointManager.ms_Instance.m_Waypoints.GetChild(2).position - new Vector3(0, 0, 4);
		var sphere = spot.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.center = new Vector3(0, 0, 2);
		var lightSpot = spot.AddComponent<SpellEffect>();
		lightSpot.m_Spell = E_Spell.Light;
		// A bare Action.Action is all the spot needs to run.
		lightSpot.m_Action = spot.AddComponent<Action.Action>();
		spot.SetActive(true);
		Play.GoTo(2);
		Play.Do("wait 3.1", "click SpellLight");
		Assert.True(Play.Find<AudioSource>("SpellEffect").isPlaying);
	}

	[Fact]
	public void ThirdMissInARowPlaysTheHintOnlyBeforeEnoughCats()
	{
		Play.StartGame();
		SpellManager.ms_Instance.UnlockSpell("Wind");
		// Two misses at the start, then a hit at the wind spot, then misses at point 0: the hit
		// breaks the run, so no hint comes until the third miss after it.
		Cast("Wind");
		Cast("Wind");
		Play.GoTo(5);
		Cast("Wind");
		Play.GoTo(0);
		Cast("Wind");
		Cast("Wind");
		Assert.Null(Bubble());
		Cast("Wind");
		// Four seconds give the hint line time to scroll in full.
		Play.Do("wait 4");
		Assert.Equal("Not here! Try where the wind blows.", Bubble());
		Play.Do("press space", "wait 0.1");
		Assert.False(Play.Player.m_FreezeMotion);

		// Once 2 cats are caught, the same three misses in a row bring no hint.
		GameVariables.ms_Instance.SetValue(GameVariables.E_Var.NUM_CATS_CAUGHT, 2);
		Cast("Wind");
		Cast("Wind");
		Cast("Wind");
		Play.Do("wait 4");
		Assert.Null(Bubble());
	}

	[Fact]
	public void SpellsToUnlockCountReachedCatCountsButNeverMinusOne()
	{
		Play.StartGame();
		// With 5 cats caught, two spells' unlock counts are reached.
		GameVariables.ms_Instance.SetValue(GameVariables.E_Var.NUM_CATS_CAUGHT, 5);
		Play.Do("wait 0.1");
		Assert.Equal(2, Play.Variable(GameVariables.E_Var.SPELLS_CAN_UNLOCK));
		// A count of -1 on the second spell takes it out of the total rather than counting it as
		// reached, so the total drops to 1.
		SpellManager.ms_Instance.m_SpellData[1].m_UnlockCatCount = -1;
		Play.Do("wait 0.1");
		Assert.Equal(1, Play.Variable(GameVariables.E_Var.SPELLS_CAN_UNLOCK));
	}

	[Fact]
	public void FreezesAndSpellDisablesAreCountedAndUnfreezingAtZeroStaysAtZero()
	{
		Play.StartGame();
		GameManager game = GameManager.ms_Instance;
		Button wind = SpellManager.ms_Instance.m_SpellData[0].m_Button;
		// Freezes are counted: after two freezes and one unfreeze the player, interactions and
		// spell buttons all stay locked.
		game.FreezePlayer();
		game.FreezePlayer();
		game.UnfreezePlayer();
		Assert.True(Play.Player.m_FreezeMotion);
		Assert.True(InteractionManager.ms_Instance.m_DisableInteractions);
		Assert.False(wind.interactable);
		game.UnfreezePlayer();
		Assert.False(Play.Player.m_FreezeMotion);
		Assert.False(InteractionManager.ms_Instance.m_DisableInteractions);
		Assert.True(wind.interactable);
		// An unfreeze at zero doesn't go below zero, so the later single freeze is undone by a
		// single unfreeze.
		game.UnfreezePlayer();
		game.FreezePlayer();
		Assert.True(Play.Player.m_FreezeMotion);
		game.UnfreezePlayer();
		Assert.False(Play.Player.m_FreezeMotion);

		// DisableSpells and EnableSpells count the same way, so two disables need two enables.
		SpellManager.ms_Instance.DisableSpells();
		SpellManager.ms_Instance.DisableSpells();
		SpellManager.ms_Instance.EnableSpells();
		Assert.False(wind.interactable);
		SpellManager.ms_Instance.EnableSpells();
		Assert.True(wind.interactable);
	}

	[Fact]
	public void AndAndOrSkipInactiveOrDisabledChildrenAndComparisonsReadTheVariables()
	{
		Condition.And and = null;
		Condition.Or or = null;
		Condition.Comparison comparison = null;
		// Builds a bare GameVariables, and under an And and an Or a plain Condition child that
		// evaluates false; the Or also gets a Comparison on NUM_CATS that evaluates true.
		Play.Own(() =>
		{
			new GameObject("GameVariables", typeof(GameVariables));
			and = new GameObject("And", typeof(Condition.And)).GetComponent<Condition.And>();
			or = new GameObject("Or", typeof(Condition.Or)).GetComponent<Condition.Or>();
			new GameObject("False", typeof(Condition.Condition)).transform.SetParent(and.transform, false);
			new GameObject("False", typeof(Condition.Condition)).transform.SetParent(or.transform, false);
			comparison = new GameObject("True", typeof(Condition.Comparison)).GetComponent<Condition.Comparison>();
			comparison.m_VariableName = "NUM_CATS";
			comparison.transform.SetParent(or.transform, false);
		});
		// And fails on its false child, and Or holds through the comparison.
		Assert.False(and.Evaluate());
		Assert.True(or.Evaluate());
		// An inactive child is skipped, which leaves the Or only its false child.
		comparison.gameObject.SetActive(false);
		Assert.False(or.Evaluate());
		// Once their false children are made inactive in the And and disabled in the Or, both
		// evaluate true with no child left to check.
		and.transform.GetChild(0).gameObject.SetActive(false);
		or.transform.GetChild(0).GetComponent<Condition.Condition>().enabled = false;
		Assert.True(and.Evaluate());
		Assert.True(or.Evaluate());

		// NUM_CATS is set to 2 for the table below: Lesser 2.5 holds because 2 < 2.5, and
		// LesserEqual 1.5 fails because 2 > 1.5.
		GameVariables.ms_Instance.SetValue(GameVariables.E_Var.NUM_CATS, 2);
		var cases = new (Condition.Comparison.E_Operator, float, bool)[]
		{
			(Condition.Comparison.E_Operator.Equal, 2, true), (Condition.Comparison.E_Operator.Equal, 2.5f, false),
			(Condition.Comparison.E_Operator.Different, 2, false), (Condition.Comparison.E_Operator.Greater, 2, false),
			(Condition.Comparison.E_Operator.GreaterEqual, 2, true), (Condition.Comparison.E_Operator.Lesser, 2.5f, true),
			(Condition.Comparison.E_Operator.LesserEqual, 1.5f, false),
		};
		foreach (var (op, constant, expected) in cases)
		{
			comparison.m_Operator = op;
			comparison.m_Constant = constant;
			Assert.Equal(expected, comparison.Evaluate());
		}
	}
}
