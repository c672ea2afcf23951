/*
 * Runs the game's flow as a four-state machine (Title, Intro, GameLoop and Ending) dispatched from
 * Update, and holds the player object other scripts reach through the static instance.
 * FreezePlayer and UnfreezePlayer keep a count, so nested freezes such as the title and a cat
 * pickup release control only when the last one ends. The title waits for space or OnTitleEnd. The
 * intro and ending each play an action polled until done. The game loop cycles shuffled music and
 * ends once CatManager's delivered count equals the number needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager ms_Instance;

    public GameObject m_Player;

    /// <summary>
    /// Only the first freeze of a nested run disables motion, spells and interactions; later ones
    /// just raise the count.
    /// </summary>
    public void FreezePlayer()
    {
        m_FreezePlayerStack++;
        if (m_FreezePlayerStack == 1)
        {
            // Disable motion only for the first time
            var simpleController = m_Player.GetComponent<SimpleController>();
            simpleController.m_FreezeMotion = true;

            // Disable spells
            SpellManager.ms_Instance.DisableSpells();

            // Disable interactions
            InteractionManager.ms_Instance.m_DisableInteractions = true;
        }
    }

    public void UnfreezePlayer()
    {
        // Decrements toward zero and re-enables everything on reaching it; called at zero, it
        // re-enables without letting the count go negative.
        if (m_FreezePlayerStack == 0 || (--m_FreezePlayerStack == 0))
        {
            // Reenable motion
            var simpleController = m_Player.GetComponent<SimpleController>();
            simpleController.m_FreezeMotion = false;

            // Reenable spells
            SpellManager.ms_Instance.EnableSpells();

            // Reenable interactions
            InteractionManager.ms_Instance.m_DisableInteractions = false;
        }        
    }

    void Awake()
    {
        // Set in Awake so other objects' Start, such as CatManager's, can already use ms_Instance.
        ms_Instance = this;

        // Limits screen resolution by width for consistency
        if (Screen.width > m_MaxScreenWidth)
        {
            // The height keeps the aspect ratio with integer math: 1920×1080 becomes 1280×720.
            int width = m_MaxScreenWidth;
            int height = (m_MaxScreenWidth * Screen.height) / Screen.width;
            Screen.SetResolution(width, height, Screen.fullScreen);
        }

        // Prefabs that need to be accessible globally are stored here
        Action.DialogLine.ms_DefaultSpeechBubble = m_DefaultSpeechBubble;
        Action.DialogLine.ms_DefaultValidateIcon = m_DefaultSpeechValidation;

        // Platform specific UI
        m_PressStartDefault.SetActive(!Application.isMobilePlatform);
        m_PressStartTouch.SetActive(Application.isMobilePlatform);
        m_PressStartButtonTouch.SetActive(Application.isMobilePlatform);
        m_PressExitDefault.SetActive(!Application.isMobilePlatform);
        m_PressExitTouch.SetActive(Application.isMobilePlatform);
        m_PressExitButtonTouch.SetActive(Application.isMobilePlatform);
    }

    void Start()
    {
        // Block interactions and spells until intro ends
        PointOfInterestManager.ms_Instance.m_Active = false;      

        // The title freezes the player, and the unfreeze in FinishIntro is its matching release.
        StartTitle();
    }

	void Update()
	{
        // Handle Exit
        if (Input.GetKey("escape"))
            Application.Quit();

        // Update current state logic
        switch (m_State)
        {
            case E_State.Title:
                UpdateTitle();
                break;
            case E_State.GameLoop:
                UpdateGameLoop();
                break;
            case E_State.Intro:
                UpdateIntro();
                break;
            case E_State.Ending:
                UpdateEnding();
                break;
        }
    }

    // Title
    private void StartTitle()
    {
        AudioManager.ms_Instance.PlaySoundWithTag("MusicTitle", "Music", -1.0f);

        // Disable motion
        FreezePlayer();

        // Disable animations until intro
        CharacterAnimation pca = m_Player.GetComponent<CharacterAnimation>();
        // Actions off and speed forced to 0 keep the character in its standing pose until
        // FinishIntro restores both.
        pca.m_DisableActions = true;
        pca.m_ForceSpeed = 0.0f;
    }

    public void OnTitleEnd()
    {
        // Deactivate interactions
        m_PressStartButtonTouch.SetActive(false);
        // The touch start button and the toggles are turned off so the title UI can no longer be
        // used once the fade starts.
        Toggle[] toggles = m_TitleAnim.GetComponentsInChildren<Toggle>();
        foreach (var toggle in toggles)
            toggle.interactable = false;

        // Trigger fade 
        m_TitleAnim.SetTrigger("fadeout");

        // Start Fade Intro
        StartIntro();
    }

    private void UpdateTitle()
    {
        // OnTitleEnd is public, so other callers can end the title the same way.
        if (Input.GetKeyDown("space"))
            OnTitleEnd();
    }

    // Intro
    private void StartIntro()
    {
        // The state changes first so the next Update polls the intro action instead of the title.
        m_State = E_State.Intro;

        // Deactivate objects during intro
        if (m_IntroDisabledObjects != null)
        {
            foreach (var go in m_IntroDisabledObjects)
                go.SetActive(false);
        }

        // Start music
        AudioManager.ms_Instance.PlaySoundWithTag("MusicIntro", "Music", 1.0f);

        // Start intro action
        m_IntroAction.StartAction();
    }

    private void UpdateIntro()
    {
        if (m_IntroAction.UpdateAction())
        {
            // FinishIntro runs before StartGameLoop so the player is unfrozen and the objects
            // restored before the game loop turns on waypoint motion and points of interest.
            FinishIntro();
            StartGameLoop();
        }
    }

    private void FinishIntro()
    {
        // Reactivate objects used during intro
        if (m_IntroDisabledObjects != null)
        {
            foreach (var go in m_IntroDisabledObjects)
                go.SetActive(true);
        }

        // Set normal speed
        CharacterAnimation pca = m_Player.GetComponent<CharacterAnimation>();
        pca.m_DisableActions = false;
        pca.m_ForceSpeed = -1.0f;

        // Enable motion
        UnfreezePlayer();
    }

    private void StartGameLoop()
    {
        m_State = E_State.GameLoop;

        // Deactivate title, can still be reactivated from bonus section
        m_TitleAnim.gameObject.SetActive(false);

        // Shuffle Music
        if (m_GameLoopMusic != null && m_GameLoopMusic.Length > 0)
        {
            // Swaps each slot with a random one across the whole array, giving a random play
            // order; the first track then starts.
            for (int i = 0; i < m_GameLoopMusic.Length; ++i)
            {
                int next = Random.Range(0, m_GameLoopMusic.Length);
                if (next != i)
                {
                    AudioSource tmp = m_GameLoopMusic[next];
                    m_GameLoopMusic[next] = m_GameLoopMusic[i];
                    m_GameLoopMusic[i] = tmp;
                }
            }

            // Start playing loop
            m_GameLoopMusicIndex = 0;
            AudioManager.ms_Instance.PlaySoundWithTag(m_GameLoopMusic[m_GameLoopMusicIndex].name, "Music", 5.0f);
        }

        // Start spells + pois after intro finished
        SimpleController simpleController = m_Player.GetComponent<SimpleController>();
        // Only from here is waypoint motion set and are points of interest active, after Start
        // switched them off.
        simpleController.m_WaypointMotion = true;
        PointOfInterestManager.ms_Instance.m_Active = true;        
    }

    private void UpdateGameLoop()
    {
        // Update game state
        int catsDelivered = CatManager.ms_Instance.GetNumCatsDelivered();
        int catsNeeded = CatManager.ms_Instance.m_NumCatsNeeded;
        // Equality with the needed count starts the ending once; the state change stops this check
        // from running again.
        if (catsDelivered == catsNeeded)
        {
            StartEnding();
            return;
        }

        // Loop through loop musics
        if (m_GameLoopMusic != null && m_GameLoopMusic.Length > 0 && !AudioManager.ms_Instance.IsPlayingWithTag("Music"))
        {
            // When no Music-tagged sound is playing, the next track in the shuffled order starts,
            // wrapping from last to first.
            if (++m_GameLoopMusicIndex == m_GameLoopMusic.Length)
                m_GameLoopMusicIndex = 0;

            AudioManager.ms_Instance.PlaySoundWithTag(m_GameLoopMusic[m_GameLoopMusicIndex].name, "Music", -1.0f);
        }
    }

    private void StartEnding()
    {
        // Entered from UpdateGameLoop once all needed cats are delivered.
        m_State = E_State.Ending;

        // Play ending music (with delay)
        AudioManager.ms_Instance.PlaySoundWithTag("MusicEnding", "Music", 5.0f);

        // Disable motion
        FreezePlayer();

        // Disable spell casting
        SpellManager.ms_Instance.LockAllSpells();

        // Reset speed (freezed from last spell animation) + disable action
        CharacterAnimation pca = m_Player.GetComponent<CharacterAnimation>();
        pca.m_DisableActions = true;
        pca.m_ForceSpeed = 0.0f;

        // Disable interactions
        PointOfInterestManager.ms_Instance.m_Active = false;

        // Start ending action
        m_EndingAction.StartAction();
    }

    private void UpdateEnding()
    {
        if (m_EndingAction.UpdateAction())
        {
        }
    }

    // Called at the end of ending to quit game
    public void OnGameEnd()
    {
        Application.Quit();
    }

    // Structures
    private enum E_State
    {
        Title,
        Intro,
        GameLoop,
        Ending
    }

    /// <summary>
    /// Count of outstanding FreezePlayer calls; while it is nonzero the player is frozen.
    /// </summary>
    private int m_FreezePlayerStack;

    /// <summary>
    /// Starts at Title, the first enum value.
    /// </summary>
    private E_State m_State;

    public AudioSource[] m_GameLoopMusic;
    /// <summary>
    /// Index into the shuffled m_GameLoopMusic of the track last started.
    /// </summary>
    private int m_GameLoopMusicIndex;

    public GameObject[] m_IntroDisabledObjects;
    public Action.Action m_IntroAction;
    public Action.Action m_EndingAction;

    public Animator m_TitleAnim;
    public GameObject m_DefaultSpeechBubble;
    public GameObject m_DefaultSpeechValidation;
    public GameObject m_PressStartDefault;
    public GameObject m_PressStartTouch;
    public GameObject m_PressStartButtonTouch;
    public GameObject m_PressExitDefault;
    public GameObject m_PressExitTouch;
    public GameObject m_PressExitButtonTouch;

    /// <summary>
    /// Width cap applied in Awake.
    /// </summary>
    private int m_MaxScreenWidth = 1280;
}
