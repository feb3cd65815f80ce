/*
 * Describes purchasable decor items that link to a style and a category by id and carry a price
 * array, which Init wraps in a Price object that GetSoftPrice then reads.
 */
using System;
using UnityEngine.SocialPlatforms;

[Serializable]
public class DecorLibItem : BaseLibItem
{
    public int style;
    public int category;
    public string preview;
    public string url;
    public float iconScale;
    public PriceData[] price;
    public Price itemPrice;
    public Condition condition;

    DecorStyleLibItem _style;
    DecorCategoryLibItem _category;

    public override void Init()
    {
        // itemPrice is rebuilt from the serialized price array on each Init, and GetSoftPrice
        // reads its Count, so GetSoftPrice needs Init to have run first.
        itemPrice = new Price(price);

        // A zero or negative scale from the data becomes 1.
        if(iconScale <= 0)
            iconScale = 1;
    }

    public DecorStyleLibItem GetStyle()
    {
        // The resolved style is kept once found; a null lookup result is retried on the next call.
        if (_style == null)
            _style = DecorStyleLibrary.Instance.GetItem(style);

        return _style;
    }

    public DecorCategoryLibItem GetCategory()
    {
        if (_category == null)
            _category = DecorCategoryLibrary.Instance.GetItem(category);

        return _category;
    }

    public int GetSoftPrice()
    {
        return itemPrice.Count;
    }

    [Serializable]
    public struct Condition
    {
        public int like;
        public int house;
    }
}

[Serializable]
public class DecorLibrary : BaseLibrary
{
    public static readonly DecorLibrary Instance = new DecorLibrary();

    public DecorLibItem GetItem(int id)
    {
        return (DecorLibItem) GetBaseItem(id);
    }
}
