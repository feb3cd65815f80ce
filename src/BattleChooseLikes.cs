/*
 * Two like counts in a battle choice reply: selected and other.
 */
using System;

[Serializable]
public class BattleChooseLikes
{
	public int			selected;
	public int			other;
}
