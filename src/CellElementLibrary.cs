/*
 * Holds the cell element catalog as one shared instance and names the numeric element ids that
 * other code, such as LevelLibItem's condition counting, passes to it; GetItem narrows the base
 * lookup to CellElementLibItem.
 */
using System;

[Serializable]
public class CellElementLibrary : BaseLibrary
{
    public static readonly CellElementLibrary Instance = new CellElementLibrary();

    #region ELEMENT ITEMS ID CONST

    public const int ID_WEB = 13;
    public const int ID_SHELL = 18;
    /// <summary>
    /// The leading zero is only formatting; C# reads 09 as decimal nine.
    /// </summary>
    public const int ID_CHAMELEON = 09;
    public const int ID_ROTATOR = 12;
    public const int ID_FOG = 10;
    public const int ID_TRASH = 19;
    public const int ID_RUNE_RECEIVER = 1;
    public const int ID_LOCUST_GENERATOR = 20;
    public const int ID_LOCUST_RECEIVER = 11;
    public const int ID_FLY = 6;
    public const int ID_GENERATOR = 23;
    public const int ID_FLOOR = 2;
    public const int ID_PORTAL_IN = 14;
    public const int ID_PORTAL_OUT = 15;
    public const int ID_SPIDER = 7;
    public const int ID_COLOR_SHELL = 21;
    public const int ID_COLOR_PORTAL_OUT = 17;
    public const int ID_COLOR_PORTAL_IN = 16;
    public const int ID_TREASURE = 5;
    public const int ID_RUNE_GENERATOR = 8;
    public const int ID_STAR = 4;
    public const int ID_MARKER = 3;
    public const int ID_ADDITIONAL_TIME = 24;
    public const int ID_CATERPILLAR_RECEIVER = 22;
    public const int ID_CAT = 25;
    public const int ID_SPRAWLER = 26;
    public const int ID_WHALE = 27;
    public const int ID_SHELL_LEAF = 28;
    public const int ID_BELKA = 30;
    public const int ID_PREGNENERATED_NUT = 31;

    /// <summary>
    /// The body and leg ids start at 1001, well above the 1 to 35 range used by the constants
    /// around them, so the two groups cannot collide.
    /// </summary>
    public const int ID_SPIDER_BODY = 1001;
    public const int ID_SPIDER_LEG = 1002;
    public const int ID_CAT_BODY = 1003;
    public const int ID_WHALE_BODY = 1004;
    public const int ID_BELKA_BODY = 1005;

    public const int ID_EMPTY = 33;
    public const int ID_CATERPILLAR_ROAD = 34;
    public const int ID_JUG = 35;

    #endregion

    /// <summary>
    /// A stored item of another type throws InvalidCastException here, while a null result passes
    /// through the cast as null.
    /// </summary>
    public CellElementLibItem GetItem(int id)
    {
        return (CellElementLibItem) GetBaseItem(id);
    }
}
