/*
 * Battle choice reply holding a win flag and two like counts; GetHackedResponse builds a random
 * winning one.
 */
using System;

[Serializable]
public class BattleChooseResponse
{
	public bool					win;
	public BattleChooseLikes	likes;

	public BattleChooseResponse()
	{
		win = true;
		likes = new BattleChooseLikes();
	}

	public static BattleChooseResponse GetHackedResponse ()
	{
		var hacked = new BattleChooseResponse ();
		
		System.Random rand = new System.Random(DateTime.UtcNow.Second);
		hacked.win = true;
		hacked.likes.selected = rand.Next(1, 15);
		// Keeps other below selected: selected is 1 to 14, and Next with upper bound selected - 1
		// gives at most selected - 2, or 0 when that bound is 0 or 1, so selected 5 gives other 0
		// to 3.
		hacked.likes.other = rand.Next(0, hacked.likes.selected - 1);
		return hacked;
	}
}
