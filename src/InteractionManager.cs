/*
 * Collects the interactions currently showing their icon. On a frame where the player controller
 * reports a button switch, it activates the one nearest the player. Interactions add and remove
 * themselves through OnInteractionActive and OnInteractionInactive.
 */
using System.Collections;
using UnityEngine;

public class InteractionManager : MonoBehaviour
{
	public static InteractionManager ms_Instance;

	public SimpleController		m_PlayerController;

	ArrayList	m_ActiveInteractions = new ArrayList();

	[System.NonSerialized]
	public bool	m_DisableInteractions = false;

	private void Awake()
	{
		ms_Instance = this;
	}

	public void OnInteractionActive(Interaction interaction)
	{
		m_ActiveInteractions.Add(interaction);
	}

	public void OnInteractionInactive(Interaction interaction)
	{
		m_ActiveInteractions.Remove(interaction);
	}

	private void Update()
	{
		if (!m_DisableInteractions && m_PlayerController.IsAnyButtonSwitched() && (m_ActiveInteractions.Count > 0))
		{
			Interaction activeInteraction = null;

			// With several candidates, the nearest by straight-line distance wins. On an exact tie
			// the earlier-listed one is kept, because the comparison is strict.
			if (m_ActiveInteractions.Count > 1)
			{
				// Find closest interaction.
				Vector3 playerPosition = m_PlayerController.transform.position;
				float closestDistance = float.MaxValue;
				foreach (Interaction interaction in m_ActiveInteractions)
				{
					float distance = Vector3.Distance(playerPosition, interaction.transform.position);
					if (distance < closestDistance)
					{
						closestDistance = distance;
						activeInteraction = interaction;
					}
				}
			}
			else
			{
				activeInteraction = m_ActiveInteractions[0] as Interaction;
			}

			activeInteraction.OnPlayerActivate();
		}
	}
}
