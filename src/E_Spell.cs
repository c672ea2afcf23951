/*
 * Six spells numbered from 0; _Count comes after the last, so it equals six.
 */
using UnityEngine;

public enum E_Spell
{
	Wind = 0,
	Light,
	Moon,
	Music,
	Slow,
	Water,

	_Count
}
