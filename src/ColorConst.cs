/*
 * Shared read-only colours grouped by use: two UI text states, a palette of placeholder tints,
 * two-colour stripe sets and single effect colours. Each is written as Color32 bytes and stored as
 * Color, so each channel becomes the byte divided by 255.
 */
using UnityEngine;

public class ColorConst
{
    public static readonly Color UI_TF_COMPLETE = new Color32(0x13, 0xA4, 0x3F, 0xFF);
    public static readonly Color UI_TF_INCOMPLETE = new Color32(0x5A, 0x78, 0x8C, 0xFF);

    #region INSTADESIGN
    public static readonly Color INSTA_BLUE = new Color32(0, 204, 255, 255);
    public static readonly Color INSTA_CYAN = new Color32(128, 255, 230, 255);
    public static readonly Color INSTA_GREEN = new Color32(102, 204, 153, 255);
    public static readonly Color INSTA_LIGHT_BLUE = new Color32(135, 211, 255, 255);
    public static readonly Color INSTA_LIGHT_PURPLE = new Color32(231, 173, 255, 255);
    public static readonly Color INSTA_ORANGE = new Color32(255, 163, 107, 255);
    public static readonly Color INSTA_PINK = new Color32(255, 153, 204, 255);
    public static readonly Color INSTA_PURPLE = new Color32(153, 153, 255, 255);
    public static readonly Color INSTA_RED = new Color32(255, 128, 128, 255);
    public static readonly Color INSTA_YELLOW = new Color32(255, 255, 153, 255);
    /// <summary>
    /// Alpha 0 makes this fully invisible whatever its RGB values. It is not part of the palette
    /// array below.
    /// </summary>
    public static readonly Color TRANSPARENT = new Color32(255, 255, 255, 0);

    /// <summary>
    /// ContenstantArea.LoadBattlePhoto picks a random element of this array to tint a design image
    /// that has no sprite yet, so adding a colour here widens that choice.
    /// </summary>
    public static readonly Color[] INSTADESIGN_COLORS =
        {
            INSTA_BLUE,
            INSTA_CYAN,
            INSTA_GREEN,
            INSTA_LIGHT_BLUE,
            INSTA_LIGHT_PURPLE,
            INSTA_ORANGE,
            INSTA_PINK,
            INSTA_PURPLE,
            INSTA_RED,
            INSTA_YELLOW
        };
    #endregion INSTADESIGN

    #region EGGS

    /// <summary>
    /// Every stripe set keeps the same two-entry layout. The first colour has alpha 72, about 28
    /// percent opacity, and the second is fully opaque.
    /// </summary>
    public static readonly Color[] SUPER_POLOSATIC_1 =
    {
        new Color32(73, 71, 0, 72),
        new Color32(122, 113, 0, 255)
    };

    public static readonly Color[] SUPER_POLOSATIC_2 =
    {
        new Color32(24, 8, 8, 72),
        new Color32(122, 0, 0, 255)
    };

    public static readonly Color[] SUPER_POLOSATIC_3 =
    {
        new Color32(157, 0, 255, 72),
        new Color32(0, 55, 255, 255)
    };

    public static readonly Color[] SUPER_POLOSATIC_4 =
    {
        new Color32(132, 137, 56, 72),
        new Color32(131, 57, 0, 255)
    };

    public static readonly Color[] SUPER_POLOSATIC_5 =
    {
        new Color32(42, 116, 0, 72),
        new Color32(19, 81, 0, 255)
    };

    public static readonly Color[] SUPER_POLOSATIC_6 =
    {
        new Color32(57, 0, 88, 72),
        new Color32(82, 0, 169, 255)
    };

    /// <summary>
    /// Six single opaque effect colours, numbered like the six stripe sets above.
    /// </summary>
    public static readonly Color BOMB_EFFECT_1 = new Color32(161, 83, 0, 255);
    public static readonly Color BOMB_EFFECT_2 = new Color32(204, 21, 21, 255);
    public static readonly Color BOMB_EFFECT_3 = new Color32(63, 47, 255, 255);
    public static readonly Color BOMB_EFFECT_4 = new Color32(255, 47, 0, 255);
    public static readonly Color BOMB_EFFECT_5 = new Color32(10, 86, 26, 255);
    public static readonly Color BOMB_EFFECT_6 = new Color32(255, 30, 239, 255);

    #endregion EGGS
}
