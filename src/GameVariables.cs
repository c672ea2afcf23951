/*
 * Keeps a table of game variables keyed by E_Var, plus a name-to-enum table so scripts can look
 * variables up by their enum name string. Awake publishes the instance and fills both tables, so
 * any read before Awake hits a null table. Values are stored as objects, and the typed getters
 * convert between int and float. Anything else, including the initial empty string, falls back to
 * zero.
 */
using System.Collections;
using UnityEngine;

public class GameVariables : MonoBehaviour
{
	public enum E_Var
	{
		_INVALID = 0,

		NUM_CATS,
		NUM_CATS_CAUGHT,

		DIALOG_ANY_COUNT,

		SPELLS_UNLOCKED,
		SPELLS_CAN_UNLOCK,

		WIND_SPELL_USED,
		MOON_SPELL_USED,
		WATER_SPELL_USED,
		LIGHT_SPELL_USED,
		MUSIC_SPELL_USED,

		_COUNT
	}

	public const int FIRST_VARIABLE = (int)E_Var.NUM_CATS;
	/// <summary>
	/// Counts only the real entries between the sentinels, from NUM_CATS up to but not including
	/// _COUNT.
	/// </summary>
	public const int NUM_VARIABLES = (int)E_Var._COUNT - FIRST_VARIABLE;

	public static GameVariables ms_Instance;

	Hashtable	m_Values;
	Hashtable	m_StringToVar;

	public void SetValue(E_Var var, object value)
	{
		m_Values[var] = value;
	}

	public string GetValueString(E_Var var)
	{
		return m_Values[var].ToString();
	}

	public float GetValueFloat(E_Var var)
	{
		object value = m_Values[var];
		if (value is float)
		{
			return (float)value;
		}
		else if (value is int)
		{
			return (int)value;
		}

		return 0.0f;
	}

	public int GetValueInt(E_Var var)
	{
		object value = m_Values[var];
		if (value is int)
		{
			return (int)value;
		}
		else if (value is float)
		{
			// Floors rather than rounds, so 2.9 becomes 2 and -0.5 becomes -1.
			return Mathf.FloorToInt((float)value);
		}

		return 0;
	}

	public string GetValueString(string varName)
	{
		object var = m_StringToVar[varName];
		if (var != null)
		{
			return GetValueString((E_Var)var);
		}

		return string.Empty;
	}

	/// <summary>
	/// Retrieves the E_Var corresponding to the specified name. Returns E_Var._INVALID if not found.
	/// </summary>
	/// <param name="varName">A name such as "NUM_CATS" etc.</param>
	public E_Var GetVariableFromName(string varName)
	{
		if (varName != null)
		{
			object var = m_StringToVar[varName];
			if (var != null)
			{
				return (E_Var)var;
			}
		}

		return E_Var._INVALID;
	}

	void Awake()
	{
		ms_Instance = this;
		InitTables();
	}

	private void InitTables()
	{
		m_Values = new Hashtable(NUM_VARIABLES);
		m_StringToVar = new Hashtable(NUM_VARIABLES);
		for (int index = 0; index < NUM_VARIABLES; ++index)
		{
			E_Var value = (E_Var)(FIRST_VARIABLE + index);
			m_Values.Add(value, string.Empty);
			m_StringToVar.Add(value.ToString(), value);
		}
	}
}
