using System;
using System.Collections.Generic;

/// <summary>
/// Dictionary that Unity can serialize: the pairs are kept in a list, one pair per key.
/// </summary>
[Serializable]
public class SerializeDictionary<TKey, TValue, TPair> where TPair : SerializeKeyAndValue<TKey, TValue>
{
	public List<TPair> pairs = new List<TPair>();

	/// <summary>
	/// Adds the pair, or replaces the pair that has the same key.
	/// </summary>
	public void Set(TPair pair)
	{
		int index = pairs.FindIndex(p => EqualityComparer<TKey>.Default.Equals(p.key, pair.key));
		if (index >= 0)
		{
			pairs[index] = pair;
		}
		else
		{
			pairs.Add(pair);
		}
	}
}
