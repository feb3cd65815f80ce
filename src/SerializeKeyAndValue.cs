using System;

/// <summary>
/// One key and value pair that Unity can serialize.
/// </summary>
[Serializable]
public class SerializeKeyAndValue<TKey, TValue>
{
	public TKey key;
	public TValue value;

	public SerializeKeyAndValue(TKey key, TValue value)
	{
		this.key = key;
		this.value = value;
	}
}
