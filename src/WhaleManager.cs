/*
 * Tracks registered whales. The first registration adds a square rule to the level's rules, and
 * Init must run before Register.
 */
using System.Collections.Generic;

public class WhaleManager
{
	private FieldData _field;

	private List<WhaleCED> _whales;

	public WhaleManager()
	{
	}

	public void Init(FieldData field)
	{
		_field = field;
		_whales = new List<WhaleCED>();
	}

	public void Register(WhaleCED whale)
	{
		if (_whales.Count == 0)
		{
			_field.level.rulesManager.AddSquareRule();
		}
		_whales.Add(whale);
	}

	public WhaleCED PromiseFeed()
	{
		// Returns the first whale not promised full, after promising it a feed, or null.
		for (int i = 0; i < _whales.Count; i++)
		{
			if (!_whales[i].IsPromisedFull)
			{
				_whales[i].PromiseFeed();
				return _whales[i];
			}
		}
		return null;
	}

	public void Clear()
	{
		_whales = new List<WhaleCED>();
	}
}
