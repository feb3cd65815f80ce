/*
 * Maps a brick element to its view listener: marker elements get a MarkerBrickElementView and
 * anything else gets null.
 */
using UnityEngine;

public class BrickElementViewFactory
{
	public static IBrickElementListener Create(IBrickElement element)
	{
		if (element is MarkerBrickElement)
			return new MarkerBrickElementView();

		return null;
	}
}
