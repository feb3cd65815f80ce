/*
 * Reads reward records, each a list of currency amounts plus a key value, and Drops folds any
 * number of them into one soft total, one hard total and a key flag.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DropData
{
    [SerializeField]
    private int id;

    [SerializeField]
    public Data data;

    public int GetCurrencyCount(int currencyId)
    {
        // Returns the count of the first entry with a matching currency id; a missing array or an
        // unmatched id yields 0.
        if (data.currency == null)
            return 0;

        foreach (Data.DropDataCurrency c in data.currency)
        {
            if (c.currency == currencyId)
                return c.count;
        }

        return 0;
    }

    public Data.DropDataCurrency[] GetCurrency()
    {
        // Never returns null, so the summing loop in Drops needs no null check for each record.
        return data.currency ?? new Data.DropDataCurrency[0];
    }

    [Serializable]
    public struct Data
    {
        public Data.DropDataCurrency[] currency;
        public int key;

        [Serializable]
        public struct DropDataCurrency
        {
            public int currency;
            public int count;
        }
    }
}

public class Drops
{
    public bool hasKey;

    public CurrencyDrop currency = new CurrencyDrop();

    public Drops(DropData[] data)
    {
        if (data == null)
            return;

        foreach (DropData d in data)
        {
            foreach (DropData.Data.DropDataCurrency c in d.GetCurrency())
            {
                if (c.currency == CurrencyLibrary.SOFT_STARS_ID)
                    currency.soft += c.count;

                if (c.currency == CurrencyLibrary.HARD_CRYSTALS_ID)
                    currency.hard += c.count;
            }

            // Any nonzero key on any record sets hasKey, and later records cannot clear it.
            hasKey |= d.data.key != 0;
        }
    }

    // Create soft currency drop
    public static Drops CreateSoftDrop(int count)
    {
        // The nested initializer sets soft on the CurrencyDrop already created by the field
        // initializer, leaving hard at 0 and hasKey false.
        return new Drops(null) { currency = { soft = count } };
    }
}

public class CurrencyDrop
{
    public int soft;
    public int hard;
}
