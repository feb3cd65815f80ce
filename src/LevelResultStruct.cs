/*
 * Pairs two integer counters, turnsLeft and fxBrickLeft, as one value.
 */
using UnityEngine;
public struct LevelResultStruct
{
	public int turnsLeft;
	public int fxBrickLeft;
}
