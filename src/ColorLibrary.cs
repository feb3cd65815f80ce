/*
 * Keeps color entries that each carry a hex string and turns that string into an opaque Unity
 * Color.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorLibItem : BaseLibItem
{
    public string rgb;

    public override void Init()
    {
    }

    /// <summary>
    /// Parses rgb as base 16 and splits it into its high, middle and low bytes: "FF8000" gives 255,
    /// 128 and 0, so the color is (1, about 0.502, 0) with alpha 1; non-hex text throws
    /// FormatException.
    /// </summary>
    public Color GetColor()
    {
        int i = System.Convert.ToInt32(rgb, 16);
        int r = (i >> 16) & 0xff;
        int g = (i >> 8) & 0xff;
        int b = i & 0xff;
        return new Color((float) r/0xff, (float) g/0xff, (float) b/0xff, 1f);
    }
}

[Serializable]
public class ColorLibrary : BaseLibrary
{
    public static readonly ColorLibrary Instance = new ColorLibrary();

    public ColorLibItem GetItem(int id)
    {
        return (ColorLibItem) GetBaseItem(id);
    }
}
