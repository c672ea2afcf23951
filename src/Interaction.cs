/*
 * Drives one interactable spot. A trigger collider tracks whether the player is inside, and an
 * optional condition gates the spot. While both hold and no action runs, the icon shows and the
 * spot registers with InteractionManager. The manager calls OnPlayerActivate, which freezes the
 * player and starts the action, and Update polls the action until it reports completion. Leaving
 * the trigger mid-action cancels the action.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Interaction : MonoBehaviour
{
	public GameObject m_Icon;

	public Condition.Condition m_Condition = null;
	public Action.Action m_Action = null;

	private bool m_IsConditionValid = false;
	private bool m_IsInteractable = false;

	private bool m_IsActionInProgress = false;

	private bool m_IsEnabled = false;

	private void Awake()
	{
		m_Icon.SetActive(false);
	}

	void Start()
	{
		// When no condition is specified, default to valid.
		if (null == m_Condition)
		{
			m_IsConditionValid = true;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			m_IsInteractable = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			m_IsInteractable = false;
			if (m_IsActionInProgress)
			{
				m_IsActionInProgress = false;
				m_Action.CancelAction();
			}
		}
	}

	public void OnPlayerActivate()
	{
		if (!m_IsActionInProgress)
		{
			GameManager.ms_Instance.FreezePlayer();
			m_IsActionInProgress = true;
			m_Action.StartAction();
		}
	}

	private void Update()
	{
		if (m_IsActionInProgress && m_Action.UpdateAction())
		{
			m_IsActionInProgress = false;
			GameManager.ms_Instance.UnfreezePlayer();
		}

		// A running action or a global disable leaves isActive false, which hides the icon and
		// unregisters the spot if it was shown.
		bool isActive = false;
		if (!m_IsActionInProgress && !InteractionManager.ms_Instance.m_DisableInteractions)
		{
			if (null != m_Condition)
			{
				m_IsConditionValid = m_Condition.Evaluate();
			}

			if (m_IsConditionValid && m_IsInteractable)
			{
				isActive = true;
			}
		}

		if (isActive)
		{
			if (!m_IsEnabled)
			{
				m_IsEnabled = true;
				m_Icon.SetActive(true);
				InteractionManager.ms_Instance.OnInteractionActive(this);
			}
		}
		else if (m_IsEnabled)
		{
			m_IsEnabled = false;
			m_Icon.SetActive(false);
			InteractionManager.ms_Instance.OnInteractionInactive(this);
		}
	}
}
