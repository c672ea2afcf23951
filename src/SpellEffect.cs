/*
 * Makes a spot react to one spell. It registers with SpellManager in Start, and when that spell is
 * cast it checks whether the player stands within the collider's footprint on the ground plane. A
 * hit freezes the player and starts the action, which Update polls until done. After that the
 * effect never fires again.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class SpellEffect : MonoBehaviour
{
	public E_Spell			m_Spell;
	public Action.Action	m_Action;

	Vector3		m_Offset;
	float		m_Radius;

	bool		m_ActionInProgress = false;
	bool		m_ActionDone = false;

	void Start()
	{
		SpellManager.ms_Instance.RegisterSpellEffect(this);

		SphereCollider sphere = GetComponent<SphereCollider>();
		// Only the x component of world scale sizes the radius: a collider radius of 2 under scale
		// 3 gives 6.
		m_Radius = transform.lossyScale.x * sphere.radius;
		m_Offset = transform.TransformVector(sphere.center);
	}

	void Update()
	{
		if (m_ActionInProgress && m_Action.UpdateAction())
		{
			m_ActionDone = true;
			m_ActionInProgress = false;
			GameManager.ms_Instance.UnfreezePlayer();
		}
	}

	public bool OnSpellTriggered(E_Spell spell)
	{
		// Only the current spell is valid.
		if (m_Spell != spell)
		{
			return false;
		}

		// No re-trigger.
		if (m_ActionInProgress || m_ActionDone)
		{
			return false;
		}

		// Check if the player is within the triggering range.
		Vector3 playerPos = GameManager.ms_Instance.m_Player.transform.position;
		playerPos.y = 0.0f;

		Vector3 spellPos = this.transform.position + m_Offset;
		spellPos.y = 0.0f;

		if (Vector3.Distance(playerPos, spellPos) <= m_Radius)
		{
			Debug.LogFormat("[SpellEffect] OnSpellTriggered: '{0}'", base.name);
			m_ActionInProgress = true;
			m_Action.StartAction();
			GameManager.ms_Instance.FreezePlayer();
			return true;
		}

		return false;
	}
}
