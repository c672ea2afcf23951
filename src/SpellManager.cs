/*
 * Owns the spell buttons, the casting flow and the spell-related game variables. A click reaches
 * OnTriggerSpell, which asks every registered SpellEffect whether the cast landed. It then plays
 * sound and the spell animation, freezes the player and starts a cooldown that Update ends. Enable
 * and disable calls nest through a counter, and Update republishes how many locked spells are
 * unlockable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SpellManager : MonoBehaviour
{
	[System.Serializable]
	public class SpellData
	{
		[HideInInspector]
		public string			m_SpellName;

		public E_Spell			m_Spell;
		public Button			m_Button;
		public string			m_SoundName = string.Empty;
		public Color			m_EffectColor = Color.white;
		public int				m_UnlockCatCount;
		public Action.Action	m_WrongLocationAction;

		[System.NonSerialized]
		public bool				m_Unlocked;
	}

	public static SpellManager	ms_Instance;

	public SpellData[]	m_SpellData;

	ArrayList			m_SpellEffects = new ArrayList();

	const float			m_SpellCooldown = 3.0f;
	float				m_SpellCooldownTimer = 0.0f;
	/// <summary>
	/// Nesting depth of DisableSpells calls. Buttons only rebuild after the same number of
	/// EnableSpells calls.
	/// </summary>
	int					m_DisableSpellsStack = 0;

	int					m_WrongLocationCount = 0;
	const int			m_WrongLocationTriggerCount = 3;
	Action.Action		m_WrongLocationAction = null;

	private void Awake()
	{
		ms_Instance = this;
	}

	void Start()
	{
		EnableSpells();
	}

	void Update()
	{
		if ((null != m_WrongLocationAction) && m_WrongLocationAction.UpdateAction())
		{
			m_WrongLocationAction = null;
			GameManager.ms_Instance.UnfreezePlayer();
		}

		if (m_SpellCooldownTimer > 0.0f)
		{
			m_SpellCooldownTimer -= Time.deltaTime;
			if (m_SpellCooldownTimer <= 0.0f)
			{
				GameManager.ms_Instance.UnfreezePlayer();

				CharacterAnimation playerAnim = GameManager.ms_Instance.m_Player.GetComponent<CharacterAnimation>();
				playerAnim.StartAction(CharacterAnimation.E_Action.Idle);
				playerAnim.m_SpellEffect.Stop();
			}
		}

		// Update variable for interactions.
		int numCatsCaught = GameVariables.ms_Instance.GetValueInt(GameVariables.E_Var.NUM_CATS_CAUGHT);
		int numSpellToUnlock = 0;
		foreach (SpellData spellData in m_SpellData)
		{
			if (!spellData.m_Unlocked)
			{
				// A spell counts once enough cats are caught, and an unlock count of -1 or lower
				// excludes it. With 3 cats caught and locked spells needing 2, 3 and 5, the value
				// is 2.
				if (numCatsCaught >= spellData.m_UnlockCatCount)
				{
					if (spellData.m_UnlockCatCount > -1)
					{
						++numSpellToUnlock;
					}
				}
			}
		}
		GameVariables.ms_Instance.SetValue(GameVariables.E_Var.SPELLS_CAN_UNLOCK, numSpellToUnlock);
	}

	public void EnableSpells()
	{
		// Start calls this with the counter at zero, which just sets up the buttons. Otherwise one
		// level is removed, and the buttons are rebuilt only when the last level goes away.
		if (m_DisableSpellsStack > 0)
		{
			--m_DisableSpellsStack;
			if (m_DisableSpellsStack > 0)
			{
				return;
			}
		}

		// Setup buttons.
		foreach (SpellData spellData in m_SpellData)
		{
			if (spellData.m_Button != null)
			{
				// Clearing first stops repeated calls from stacking handlers. Each lambda captures
				// its own spellData because foreach gives every iteration a fresh variable.
				spellData.m_Button.onClick.RemoveAllListeners();
				spellData.m_Button.onClick.AddListener(() => OnTriggerSpell(spellData.m_Spell));
				spellData.m_Button.gameObject.SetActive(spellData.m_Unlocked);
				spellData.m_Button.interactable = true;
			}
		}
	}

	public void DisableSpells()
	{
		// Only the first call greys out the buttons; later calls just deepen the count.
		if (++m_DisableSpellsStack > 1)
		{
			return;
		}

		// Deactivate buttons.
		foreach (SpellData spellData in m_SpellData)
		{
			if (spellData.m_Button != null)
			{
				spellData.m_Button.interactable = false;
			}
		}
	}

	public void RegisterSpellEffect(SpellEffect spellEffect)
	{
		m_SpellEffects.Add(spellEffect);
	}

	public void UnregisterSpellEffect(SpellEffect spellEffect)
	{
		m_SpellEffects.Remove(spellEffect);
	}

	public void UnlockSpell(string spellName)
	{
		SpellData spellData = GetSpellData(spellName);
		if (null == spellData)
		{
			Debug.LogErrorFormat("[SpellManager] UnlockSpell: Can't find '{0}'", spellName);
			return;
		}

		if (spellData.m_Unlocked)
		{
			return;
		}

		Debug.LogFormat("[SpellManager] UnlockSpell: '{0}'", spellData.m_SpellName);

		spellData.m_Unlocked = true;
		if (spellData.m_Button != null)
		{
			spellData.m_Button.gameObject.SetActive(true);
		}

		// Update variable for interactions.
		int numSpellUnlocked = GameVariables.ms_Instance.GetValueInt(GameVariables.E_Var.SPELLS_UNLOCKED);
		// Before any unlock the stored value is the empty string, which reads as 0, so the first
		// unlock stores 1.
		GameVariables.ms_Instance.SetValue(GameVariables.E_Var.SPELLS_UNLOCKED, (numSpellUnlocked + 1));
	}

	public void LockAllSpells()
	{
		foreach (SpellData spellData in m_SpellData)
		{
			if (spellData.m_Button != null)
			{
				spellData.m_Unlocked = false;
				spellData.m_Button.gameObject.SetActive(false);
			}
		}
	}

	private void OnTriggerSpell(E_Spell spell)
	{
		if (m_DisableSpellsStack > 0)
		{
			return;
		}

		SpellData spellData = GetSpellData(spell);
		if (null == spellData)
		{
			Debug.LogErrorFormat("[SpellManager] OnTriggerSpell: Can't find '{0}'", spell);
			return;
		}

		Debug.LogFormat("[SpellManager] OnTriggerSpell: '{0}'", spellData.m_SpellName);

		// If spell triggered in the correct location, it's valid.
		bool validSpellUsed = false;
		// Every effect is asked, not just the first match, so one cast can start several effects.
		foreach (SpellEffect spellEffect in m_SpellEffects)
		{
			if (spellEffect.OnSpellTriggered(spellData.m_Spell))
			{
				validSpellUsed = true;
			}
		}

		if (validSpellUsed)
		{
			AudioManager.ms_Instance.PlaySound("SpellEffect");

			m_WrongLocationCount = 0;
		}
		else
		{
			// Only keep track of wrong spell when quest is started.
			int numCatsCaught = GameVariables.ms_Instance.GetValueInt(GameVariables.E_Var.NUM_CATS_CAUGHT);
			// Misses count only while fewer cats are caught than CatManager needs. Every third
			// miss resets the counter and starts the spell's wrong-location action, if it has one
			// and none is running.
			if (numCatsCaught < CatManager.ms_Instance.m_NumCatsNeeded)
			{
				if (++m_WrongLocationCount >= m_WrongLocationTriggerCount)
				{
					m_WrongLocationCount = 0;

					// Play wrong location action?
					if ((null != spellData.m_WrongLocationAction) && (null == m_WrongLocationAction))
					{
						GameManager.ms_Instance.FreezePlayer();
						m_WrongLocationAction = spellData.m_WrongLocationAction;
						m_WrongLocationAction.StartAction();
					}
				}
			}
		}

		// Play sound.
		string soundName = "SpellCast";
		// An empty sound name falls back to the shared cast sound. Stopping it first restarts it
		// on a repeat cast.
		if (spellData.m_SoundName.Length > 0)
		{
			soundName = spellData.m_SoundName;
		}
		AudioManager.ms_Instance.StopSound(soundName);
		AudioManager.ms_Instance.PlaySound(soundName);

		// Play effect.
		CharacterAnimation playerAnim = GameManager.ms_Instance.m_Player.GetComponent<CharacterAnimation>();
		playerAnim.StartAction(CharacterAnimation.E_Action.Spell);
		var mainModule = playerAnim.m_SpellEffect.main;
		mainModule.startColor = spellData.m_EffectColor; 
		playerAnim.m_SpellEffect.Play();

		// After 3 seconds, Update unfreezes the player and returns the animation to idle.
		m_SpellCooldownTimer = m_SpellCooldown;

		GameManager.ms_Instance.FreezePlayer();
	}

	public SpellData GetSpellData(E_Spell spell)
	{
		if (null != m_SpellData)
		{
			foreach (SpellData spellData in m_SpellData)
			{
				if (spellData.m_Spell == spell)
				{
					return spellData;
				}
			}
		}

		return null;
	}

	public SpellData GetSpellData(string spellName)
	{
		if (null != m_SpellData)
		{
			foreach (SpellData spellData in m_SpellData)
			{
				if (spellData.m_SpellName == spellName)
				{
					return spellData;
				}
			}
		}

		return null;
	}
}
