using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: the game's scene built in code, as the scene file would hold it. Managers come
/// first, since components run in creation order.
/// </summary>
public static class Scene
{
	public const float PathRadius = 15.0f;
	public const int PathPoints = 8;

	public static void Load(bool mobile)
	{
		Host.Reset();
		Host.Mobile = mobile;
		Screen.SetResolution(1920, 1080, true);
		// Input Manager settings of the two keyboard profiles.
		Input.DefineAxis("keyboard1_x", "left", "right");
		Input.DefineAxis("keyboard1_y", "down", "up");
		Input.DefineAxis("keyboard2_x", "a", "d");
		Input.DefineAxis("keyboard2_y", "s", "w");
		Host.LoadScene(Build);
	}

	/// <summary>A point of the ring-shaped path, at a fraction of a turn.</summary>
	public static Vector3 OnPath(float turn, float radius = PathRadius)
	{
		float angle = turn * 2.0f * Mathf.Deg2Rad * 180.0f;
		return new Vector3(radius * Mathf.Cos(angle), 0.0f, radius * Mathf.Sin(angle));
	}

	static GameObject Make(string name, Transform parent, Vector3 localPosition, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		return go;
	}

	static GameObject Ui(string name, Transform parent, params Type[] components)
	{
		var all = new Type[components.Length + 1];
		all[0] = typeof(RectTransform);
		components.CopyTo(all, 1);
		return Make(name, parent, Vector3.zero, all);
	}

	static Text Label(string name, Transform parent, string text)
	{
		var label = Ui(name, parent, typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	static void Translate(GameObject go, params string[] translations)
	{
		var translation = go.AddComponent<Translation>();
		typeof(Translation).GetField("m_Translations", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(translation, translations);
	}

	static AudioSource Sound(string name, Transform parent, float length, bool loop = false)
	{
		var source = Make(name, parent, Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>();
		source.clip = AudioClip.Create(name, (int)(length * 44100), 1, 44100, false);
		source.loop = loop;
		return source;
	}

	static Action.DialogLine Line(GameObject go, DialogAnchor anchor, string text)
	{
		var line = go.AddComponent<Action.DialogLine>();
		line.m_DialogAnchor = anchor;
		line.m_Text = text;
		return line;
	}

	static DialogAnchor Anchor(GameObject go, float height)
	{
		var anchor = go.AddComponent<DialogAnchor>();
		anchor.m_Anchor = Make("Head", go.transform, new Vector3(0, height, 0)).transform;
		return anchor;
	}

	static Condition.Comparison Compare(Transform parent, GameVariables.E_Var variable, Condition.Comparison.E_Operator op, float constant)
	{
		var comparison = Make(variable.ToString(), parent, Vector3.zero, typeof(Condition.Comparison)).GetComponent<Condition.Comparison>();
		comparison.m_VariableName = variable.ToString();
		comparison.m_Operator = op;
		comparison.m_Constant = constant;
		return comparison;
	}

	static T Trigger<T>(GameObject go, float radius) where T : Component
	{
		var sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = radius;
		return go.AddComponent<T>();
	}

	static void Build()
	{
		// Managers
		Make("GameVariables", null, Vector3.zero, typeof(GameVariables));
		Make("InputManager", null, Vector3.zero, typeof(InputManager));
		var translationManager = Make("TranslationManager", null, Vector3.zero, typeof(TranslationManager)).GetComponent<TranslationManager>();
		Make("GamePhysics", null, Vector3.zero, typeof(GamePhysics));

		Transform sounds = Make("AudioManager", null, Vector3.zero, typeof(AudioManager)).transform;
		Sound("MusicTitle", sounds, 60, true);
		Sound("MusicIntro", sounds, 60, true);
		AudioSource[] loopMusic = { Sound("MusicLoop1", sounds, 20), Sound("MusicLoop2", sounds, 20) };
		Sound("MusicEnding", sounds, 60, true);
		Transform catSounds = Make("CatSounds", sounds, Vector3.zero).transform;
		Sound("Meow1", catSounds, 1);
		Sound("Meow2", catSounds, 1);
		Sound("CatPurr", sounds, 3, true);
		Sound("Step1", sounds, 0.2f);
		Sound("Step2", sounds, 0.2f);
		Sound("SpellCast", sounds, 1);
		Sound("SpellEffect", sounds, 1);
		AudioSource birds = Sound("Birds", sounds, 2);

		var spellManager = Make("SpellManager", null, Vector3.zero, typeof(SpellManager)).GetComponent<SpellManager>();
		var interactionManager = Make("InteractionManager", null, Vector3.zero, typeof(InteractionManager)).GetComponent<InteractionManager>();

		Transform pois = Make("PointOfInterestManager", null, Vector3.zero, typeof(PointOfInterestManager)).transform;
		var viewpoint = Trigger<PointOfInterest>(Make("Viewpoint", pois, OnPath(4.0f / PathPoints)), 3);
		viewpoint.m_CameraHeight = 2;

		var waypointManager = Make("WaypointManager", null, Vector3.zero, typeof(WaypointManager)).GetComponent<WaypointManager>();
		waypointManager.m_Waypoints = Make("Path", null, Vector3.zero).transform;
		for (int i = 0; i < PathPoints; ++i)
			Make("Point" + i, waypointManager.m_Waypoints, OnPath((float)i / PathPoints));

		Transform center = Make("WorldCenter", null, Vector3.zero).transform;
		var worldBorder = Make("WorldBorder", null, Vector3.zero, typeof(WorldBorder)).GetComponent<WorldBorder>();
		worldBorder.m_CenterTransform = center;
		worldBorder.m_InBorderTransform = Make("InBorder", center, new Vector3(10, 0, 0)).transform;
		worldBorder.m_OutBorderTransform = Make("OutBorder", center, new Vector3(25, 0, 0)).transform;

		var catManager = Make("CatManager", null, Vector3.zero, typeof(CatManager)).GetComponent<CatManager>();
		catManager.m_NumCatsNeeded = 2;
		catManager.m_CatSounds = catSounds;

		var gameManager = Make("GameManager", null, Vector3.zero, typeof(GameManager)).GetComponent<GameManager>();
		gameManager.m_GameLoopMusic = loopMusic;

		// Player
		var player = Make("Player", null, OnPath(0), typeof(Rigidbody), typeof(CapsuleCollider), typeof(SimpleController), typeof(CharacterAnimation), typeof(CharacterSteps));
		player.tag = "Player";
		player.layer = 8;
		player.GetComponent<Rigidbody>().useGravity = false;
		var controller = player.GetComponent<SimpleController>();
		controller.m_AccelerationTime = 0.5f;
		controller.m_DecelerationTime = 0.25f;
		controller.m_CameraTarget = center;
		controller.m_IgnoredLayers = new[] { "Ignore Raycast" };
		var animation = player.GetComponent<CharacterAnimation>();
		animation.m_Visuals = Make("Visuals", player.transform, Vector3.zero, typeof(Animator)).transform;
		animation.m_WalkEffect = Make("Dust", player.transform, Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		animation.m_SpellEffect = Make("SpellFx", player.transform, Vector3.up, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		Transform lookTarget = Make("LookTarget", player.transform, new Vector3(0, 1.5f, 0)).transform;
		gameManager.m_Player = player;
		interactionManager.m_PlayerController = controller;
		waypointManager.m_PlayerController = controller;

		var ground = Make("Ground", null, new Vector3(0, -0.5f, 0), typeof(BoxCollider)).GetComponent<BoxCollider>();
		ground.size = new Vector3(100, 1, 100);

		// Cats, idle along the path
		float[] catTurns = { 0.1f, 0.2f, 0.9f };
		for (int i = 0; i < catTurns.Length; ++i)
		{
			var cat = Make("Cat" + (i + 1), null, OnPath(catTurns[i]), typeof(Rigidbody));
			cat.tag = "Cat";
			var catScript = Trigger<Cat>(cat, 1);
			catScript.m_Visuals = Make("Visuals", cat.transform, Vector3.zero, typeof(Animator)).transform;
			catScript.m_PickupAction = Line(cat, Anchor(cat, 1), "Meow! {NUM_CATS} of us were still lost.");
		}

		var home = Trigger<CatDelivery>(Make("CatHome", null, OnPath(6.0f / PathPoints)), 4);
		catManager.m_CatDeliveryPoint = home.transform;

		// Mentor, talking once a cat is caught while a spell waits
		var mentor = Make("Mentor", null, OnPath(3.0f / PathPoints, PathRadius + 2));
		var interaction = Trigger<Interaction>(mentor, 4);
		DialogAnchor mentorAnchor = Anchor(mentor, 2);
		interaction.m_Action = Line(mentor, mentorAnchor, "Well done! <color=#ffcc00>{NUM_CATS_CAUGHT}</color> found, {NUM_CATS} to go.");
		var and = Make("Condition", mentor.transform, Vector3.zero, typeof(Condition.And)).GetComponent<Condition.And>();
		Compare(and.transform, GameVariables.E_Var.NUM_CATS_CAUGHT, Condition.Comparison.E_Operator.GreaterEqual, 1);
		Transform or = Make("Or", and.transform, Vector3.zero, typeof(Condition.Or)).transform;
		Compare(or, GameVariables.E_Var.SPELLS_UNLOCKED, Condition.Comparison.E_Operator.Equal, 0);
		Compare(or, GameVariables.E_Var.SPELLS_CAN_UNLOCK, Condition.Comparison.E_Operator.Greater, 0);
		interaction.m_Condition = and;

		var windSpot = Trigger<SpellEffect>(Make("WindSpot", null, OnPath(5.0f / PathPoints)), 3);
		windSpot.m_Spell = E_Spell.Wind;
		windSpot.m_Action = windSpot.gameObject.AddComponent<Action.Action>();

		var randomSound = Make("BirdsSpot", null, OnPath(0.45f, PathRadius + 5), typeof(RandomSound)).GetComponent<RandomSound>();
		randomSound.m_AudioSource = birds;
		randomSound.m_SourceTransform = randomSound.transform;
		randomSound.m_TargetTransform = player.transform;
		randomSound.m_DistanceMax = 30;
		randomSound.m_DelayMin = 3;
		randomSound.m_DelayMax = 8;

		var camera = Make("Main Camera", null, OnPath(0, PathRadius + 7) + new Vector3(0, 5, 0), typeof(Camera), typeof(CameraLookAt));
		camera.tag = "MainCamera";
		camera.GetComponent<CameraLookAt>().target = lookTarget;

		// Canvas
		Transform canvas = Ui("Canvas", null, typeof(Canvas)).transform;
		GameObject title = Ui("Title", canvas, typeof(Animator));
		Label("TitleText", title.transform, "Cat Herder");
		var subtitle = Ui("Subtitle", title.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
		subtitle.text = "Bring the cats home";
		Translate(subtitle.gameObject, "Ramène les chats", "Trae los gatos a casa");
		subtitle.gameObject.AddComponent<TranslationTextMeshPro>();
		foreach (string language in new[] { "French", "Spanish" })
		{
			var toggle = Ui(language, title.transform, typeof(Toggle)).GetComponent<Toggle>();
			toggle.onValueChanged.AddListener(on => translationManager.SetLanguage(on ? language : string.Empty));
		}
		gameManager.m_TitleAnim = title.GetComponent<Animator>();
		gameManager.m_PressStartDefault = Label("PressStart", title.transform, "Press space to start").gameObject;
		gameManager.m_PressStartTouch = Label("PressStartTouch", title.transform, "Touch the button to start").gameObject;
		var startButton = Ui("StartButton", canvas, typeof(Button)).GetComponent<Button>();
		startButton.onClick.AddListener(gameManager.OnTitleEnd);
		gameManager.m_PressStartButtonTouch = startButton.gameObject;

		GameObject exit = Ui("Exit", canvas);
		gameManager.m_PressExitDefault = Label("PressExit", exit.transform, "Escape to quit").gameObject;
		gameManager.m_PressExitTouch = Label("PressExitTouch", exit.transform, "Touch the door to quit").gameObject;
		var exitButton = Ui("ExitButton", exit.transform, typeof(Button)).GetComponent<Button>();
		exitButton.onClick.AddListener(gameManager.OnGameEnd);
		gameManager.m_PressExitButtonTouch = exitButton.gameObject;
		gameManager.m_IntroDisabledObjects = new[] { exit };

		spellManager.m_SpellData = new[] { new SpellManager.SpellData(), new SpellManager.SpellData() };
		E_Spell[] spells = { E_Spell.Wind, E_Spell.Light };
		for (int i = 0; i < spells.Length; ++i)
		{
			SpellManager.SpellData data = spellManager.m_SpellData[i];
			data.m_Spell = spells[i];
			data.m_SpellName = spells[i].ToString();
			data.m_UnlockCatCount = i + 1;
			data.m_Button = Ui("Spell" + spells[i], canvas, typeof(Button)).GetComponent<Button>();
		}
		spellManager.m_SpellData[0].m_EffectColor = new Color(0.5f, 0.8f, 1.0f);
		spellManager.m_SpellData[0].m_WrongLocationAction = Line(Make("WrongWind", mentor.transform, Vector3.zero), mentorAnchor, "Not here! Try where the wind blows.");

		GameObject bubble = Ui("SpeechBubble", canvas, typeof(ContentSizeFitter), typeof(HorizontalLayoutGroup));
		GameObject frame = Ui("Frame", bubble.transform, typeof(HorizontalLayoutGroup));
		Ui("Text", frame.transform, typeof(TextMeshProUGUI), typeof(ScrollingTextPro));
		bubble.SetActive(false);
		gameManager.m_DefaultSpeechBubble = bubble;
		gameManager.m_DefaultSpeechValidation = Label("ValidateIcon", canvas, Host.Mobile ? "[tap]" : "[space]").gameObject;
		gameManager.m_DefaultSpeechValidation.SetActive(false);
		interaction.m_Icon = Label("MentorIcon", canvas, "(!)").gameObject;

		// Intro and ending
		Action.DialogLine intro = Line(Make("Intro", gameManager.transform, Vector3.zero), mentorAnchor,
			"<color=#ffcc00>Wizard</color>, my {NUM_CATS} cats ran off! Walk the path with the arrows and bring them home.");
		Translate(intro.gameObject, "<color=#ffcc00>Sorcier</color>, mes {NUM_CATS} chats ont fui !", "<color=#ffcc00>Mago</color>, ¡mis {NUM_CATS} gatos huyeron!");
		gameManager.m_IntroAction = intro;
		gameManager.m_EndingAction = Line(Make("Ending", gameManager.transform, Vector3.zero), mentorAnchor, "They are home! Thank you, wizard.");
	}
}
