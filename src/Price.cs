/*
 * Turns price entries into a soft amount and a hard amount and reports which currency and count
 * apply. ToDict maps both amounts to the currency names that CurrencyLibrary provides.
 */
using System;
using System.Collections.Generic;
using PFExtensions;

public class Price
{
    private int _soft;
    private int _hard;

    public Price(PriceData[] data)
    {
        if (data == null)
        {
            return;
        }

        // Id 1 sets the soft amount and id 2 the hard amount; other ids are ignored. A repeated id
        // keeps its last count, and null data leaves both amounts at 0.
        foreach (var pData in data)
        {
            if (pData.Id == 1)
            {
                this._soft = pData.Count;
            }

            if (pData.Id == 2)
            {
                this._hard = pData.Count;
            }
        }
    }

    public Price(int soft, int hard)
    {
        this._soft = soft;
        this._hard = hard;
    }

    public int Count
    {
        // Example: soft 0 and hard 5 give a Count of 5, and GetCurrencyId below then gives 2.
        get { return this._soft > 0 ? this._soft : this._hard; }
    }

    public int GetCurrencyId()
    {
        return this._hard > 0 ? 2 : 1;
    }

    public CurrencyLibItem GetCurrency()
    {
        int currencyId = this.GetCurrencyId();
        return CurrencyLibrary.Instance.GetItem(currencyId);
    }

    public int GetSoft()
    {
        return this._soft;
    }

    public int GetHard()
    {
        return this._hard;
    }

    public Dictionary<string, int> ToDict()
    {
        Dictionary<string, int> result = new Dictionary<string, int>();
        CurrencyLibItem lSoft = CurrencyLibrary.Instance.GetItem(CurrencyLibrary.SOFT_STARS_ID);
        CurrencyLibItem lHard = CurrencyLibrary.Instance.GetItem(CurrencyLibrary.HARD_CRYSTALS_ID);
        result[lSoft.name] = this._soft;
        result[lHard.name] = this._hard;

        return result;
    }
}

[Serializable]
public class PriceData
{
    /// <summary>
    /// The id and the nested count are private serialized fields, so the data carries them as _id
    /// and data.count.
    /// </summary>
    [UnityEngine.SerializeField] private int _id;
    [UnityEngine.SerializeField] private Data data;

    public int Count
    {
        get { return this.data.count; }
    }

    public int Id
    {
        get { return this._id; }
    }

    [Serializable]
    struct Data
    {
        public int count;
    }
}
