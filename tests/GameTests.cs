/*
 * Drives the example scene through its opening flow: each test loads the scene, sends scripted
 * input through Play.Do and then checks components found by name, the player's motion flags and
 * AudioManager state. The title tests send no input before their checks. The intro test needs a
 * space press, a wait that outlasts the intro, and then a second press before the game loop
 * starts. The music and exit tests use Play.StartGame to go straight to that loop, and they read
 * quitting from Host.QuitRequested.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Title, language, intro, dialog lines, game-loop music and exit, through the example's scene.
/// </summary>
public class GameTests
{
	[Fact]
	public void TitlePlaysItsMusicFreezesThePlayerAndCapsTheScreen()
	{
		// Loaded without an argument, the scene shows the key prompts and keeps the touch prompt
		// and both touch buttons hidden.
		Play.Load();
		Assert.True(AudioManager.ms_Instance.IsPlayingWithTag("Music"));
		Assert.True(Play.Find<AudioSource>("MusicTitle").isPlaying);
		Assert.True(Play.Player.m_FreezeMotion);
		Assert.True(Play.Shown("PressStart") && Play.Shown("PressExit"));
		Assert.False(Play.Shown("PressStartTouch") || Play.Shown("StartButton") || Play.Shown("ExitButton"));
		Assert.Equal((1280, 720), (Screen.width, Screen.height));
		// The player is frozen on the title, so holding right for a second leaves it on path point
		// 0.
		Play.Do("hold right 1");
		Assert.Equal(Scene.OnPath(0), Play.Player.transform.position);

		// Loaded again with true, the scene shows the touch prompt and the Start and Exit buttons
		// and hides the key prompt.
		Play.Load(true);
		Assert.True(Play.Shown("PressStartTouch") && Play.Shown("StartButton") && Play.Shown("ExitButton"));
		Assert.False(Play.Shown("PressStart"));
	}

	[Fact]
	public void LanguageToggleTranslatesTextsAndFallsBackToTheDefault()
	{
		Play.Load();
		TMP_Text subtitle = Play.Find<TMP_Text>("Subtitle");
		Play.Do("click Spanish");
		Assert.Equal("Trae los gatos a casa", subtitle.text);
		Play.Do("click French");
		Assert.Equal("Ramène les chats", subtitle.text);
		// A second click on French turns it off again, so the subtitle falls back to the default
		// English and not to the last language chosen.
		Play.Do("click French");
		Assert.Equal("Bring the cats home", subtitle.text);
	}

	[Fact]
	public void SpaceEndsTheTitleAndTheValidatedIntroStartsTheGameLoop()
	{
		Play.Load();
		Play.Do("press space");
		// One press fades the title, locks the language toggles, starts the intro music and hides
		// the exit prompt until the game loop begins.
		Assert.True(Play.Find<Animator>("Title").GetBool("fadeout"));
		Assert.False(Play.Find<Toggle>("French").interactable);
		Assert.True(Play.Find<AudioSource>("MusicIntro").isPlaying);
		Assert.False(Play.Shown("PressExit"));
		// Twelve seconds outlast the intro, yet the player stays frozen until a press validates
		// it.
		Play.Do("wait 12");
		Assert.True(Play.Player.m_FreezeMotion);
		// The short wait gives the game a frame to handle the press before the checks.
		Play.Do("press space", "wait 0.1");
		Assert.False(Play.Player.m_FreezeMotion);
		Assert.True(Play.Player.m_WaypointMotion);
		Assert.True(PointOfInterestManager.ms_Instance.m_Active);
		Assert.True(Play.Shown("PressExit"));
		Assert.False(Play.Shown("Title"));
		// Either loop track may start first, so both are accepted.
		Assert.True(Play.Find<AudioSource>("MusicLoop1").isPlaying || Play.Find<AudioSource>("MusicLoop2").isPlaying);
	}

	[Fact]
	public void DialogLineScrollsItsTranslatedTextWithTagsWholeAndClosesOnTheNextPress()
	{
		Play.Load();
		// With French on, the press opens the first dialog line, and exactly one ScrollingText
		// must exist for it.
		Play.Do("click French", "press space");
		Assert.Single(Object.FindObjectsOfType<ScrollingText>());
		RectTransform bubble = Play.Find<ContentSizeFitter>("SpeechBubble(Clone)").transform as RectTransform;
		Vector3 anchor = Camera.main.WorldToScreenPoint(Play.Find<DialogAnchor>("Mentor").m_Anchor.position);
		// The bubble's screen position must equal the screen point of the Mentor's dialog anchor.
		Assert.Equal(new Vector2(anchor.x, anchor.y), (Vector2)bubble.position);
		TMP_Text text = bubble.GetComponentInChildren<TMP_Text>();
		Play.Do("wait 0.6");
		// After 0.6 seconds only part of the first word has scrolled, but its colour tag is
		// already whole around it.
		Assert.Matches("^<color=#ffcc00>So[a-z]+</color>$", text.text);
		// After a further press and three seconds the whole translated line shows with its
		// validate icon, and the player stays frozen until the next press.
		Play.Do("press space", "wait 3");
		Assert.Equal("<color=#ffcc00>Sorcier</color>, mes 2 chats ont fui !", text.text);
		Assert.True(Play.Shown("ValidateIcon(Clone)"));
		Assert.True(Play.Player.m_FreezeMotion);
		Play.Do("press space", "wait 0.1");
		// A destroyed Unity object compares as false, so this checks that the text went away with
		// its bubble.
		Assert.False(text);
		Assert.False(Play.Shown("ValidateIcon(Clone)"));
		Assert.False(Play.Player.m_FreezeMotion);
	}

	[Fact]
	public void GameLoopMusicMovesToTheNextTrackWhenOneEndsAndWraps()
	{
		Play.StartGame();
		// Which loop track plays first isn't fixed, so first and second are picked from whichever
		// is playing now.
		AudioSource first = Play.Find<AudioSource>("MusicLoop1").isPlaying ? Play.Find<AudioSource>("MusicLoop1") : Play.Find<AudioSource>("MusicLoop2");
		AudioSource second = first.name == "MusicLoop1" ? Play.Find<AudioSource>("MusicLoop2") : Play.Find<AudioSource>("MusicLoop1");
		// By 20.5 seconds the first track has given way to the second, and 20 seconds later the
		// order wraps back to the first.
		Play.Do("wait 20.5");
		Assert.True(second.isPlaying);
		Assert.False(first.isPlaying);
		Play.Do("wait 20");
		Assert.True(first.isPlaying);
	}

	[Fact]
	public void EscapeQuitsAndTheTouchExitButtonEndsTheGame()
	{
		Play.Load();
		// On the title, escape alone asks to quit.
		Play.Do("press escape");
		Assert.True(Host.QuitRequested);

		// After StartGame(true) the quit flag reads false again, so only the click on the touch
		// Exit button raises it.
		Play.StartGame(true);
		Assert.False(Host.QuitRequested);
		Play.Do("click ExitButton");
		Assert.True(Host.QuitRequested);
	}
}
