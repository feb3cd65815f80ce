/*
 * Turns integer element IDs into new cell element objects and tells which IDs are portals.
 * CellElements holds the ID constants. GetElement switches on them and returns a fresh instance on
 * each call; Init is not run here, so the caller sets the element up and adds it to a cell.
 */
using DefaultNamespace;
using DefaultNamespace.Gameplay.Luck;
using System;
using System.Linq;
using UnityEngine;

public sealed class CellElementFactory
{
    /// <summary>
    /// The blue and yellow portal IDs, both entry and exit, which IsPortalElement checks against.
    /// </summary>
    private static readonly int[] portalIDs = new int[]
    {
        CellElements.BLUE_PORTAL_IN,
        CellElements.BLUE_PORTAL_OUT,
        CellElements.YELLOW_PORTAL_IN,
        CellElements.YELLOW_PORTAL_OUT
    };

    /// <summary>
    /// Each call builds a new object, so two cells never share an element. Blue entry and exit both
    /// give PortalCED and yellow entry and exit both give ColorPortalCED, so the type does not
    /// carry the direction; ColorPortalCED derives it from the cell's bottomPortal.
    /// </summary>
    public static BaseCellElementData GetElement(int id)
    {
        switch (id)
        {
            case CellElements.CHAMELEON:
                return new ChameleonCED();
            case CellElements.FOG:
                return new FogCED();
            case CellElements.ROTATOR:
                return new RotatorCED();
            case CellElements.SHELL:
                return new ShellCED();
            case CellElements.TRASH:
                return new TrashCED();
            case CellElements.WEB:
                return new WebCED();
            case CellElements.RUNE_RECEIVER:
                return new RuneReceiverCED();
            case CellElements.LOCUST_SPAWNER:
                return new LocustGeneratorCED();
            case CellElements.LOCUST_RECEIVER:
                return new LocustReceiverCED();
            case CellElements.FLY:
                return new FlyCED();
            case CellElements.GENERATOR:
                return new GeneratorCED();
            case CellElements.FLOOR:
                return new FloorCED();
            case CellElements.BLUE_PORTAL_IN:
                return new PortalCED();
            case CellElements.BLUE_PORTAL_OUT:
                return new PortalCED();
            case CellElements.COLOR_SHELL:
                return new ColorShellCED();
            case CellElements.SPIDER_BODY:
                return new SpiderCED();
            case CellElements.SPIDER_LEG:
                return new SpiderLegCED();
            case CellElements.YELLOW_PORTAL_IN:
                return new ColorPortalCED();
            case CellElements.YELLOW_PORTAL_OUT:
                return new ColorPortalCED();
            // CRATE yields no element, and CellData.AddElement ignores null.
            case CellElements.CRATE:
              return null;
            case CellElements.TREASURE:
                return new TreasureCED();
            case CellElements.CATERPILLAR_RECEIVER:
                return new CaterpillarReceiverCED();
            case CellElements.CAT:
                return new CatCED();
            case CellElements.CAT_CONSUMPTION:
                return new CatBodyCED();
            case CellElements.SPRAWLER:
                return new SprawlerCED();
            case CellElements.WHALE:
                return new WhaleCED();
            case CellElements.WHALE_CONSUMPTION:
                return new WhaleBodyCED();
            case CellElements.SHELL_LEAF:
                return new ShellLeafCED();
            case CellElements.BELKA:
                return new BelkaCED();
            case CellElements.BELKA_CONSUMPTION:
                return new BelkaBodyCED();
            case CellElements.PRE_GENERATED_NUT:
                return new PregeneratedNutCED();
            case CellElements.EMPTY:
                return new EmptyCED();
            case CellElements.CATERPILLAR_ROAD:
                return new CaterpillarRoadCED();
            case CellElements.JUG:
                return new JugCED();
        }

        // Any ID without a case throws, so a new constant needs a matching case here before
        // elements with it can be built.
        throw new Exception("This type of cell element is not supported.");
    }
    
    /// <summary>
    /// Linear search over the four portal IDs.
    /// </summary>
    public static bool IsPortalElement(int id)
    {
        return portalIDs.Contains(id);
    }
}

/// <summary>
/// Element IDs shared by the factory and IsPortalElement; they must stay distinct, because each is
/// a case label in GetElement's switch and a repeated value would not compile.
/// </summary>
public static class CellElements
{
    public const int BLUE_PORTAL_IN = 14;
    public const int BLUE_PORTAL_OUT = 15;
    public const int YELLOW_PORTAL_IN = 16;
    public const int YELLOW_PORTAL_OUT = 17;
    public const int COLOR_SHELL = 21;
    public const int TRASH = 19;
    public const int TREASURE = 5;
    public const int LOCUST_SPAWNER = 20;
    public const int LOCUST_RECEIVER = 11;
    public const int SHELL = 18;
    public const int FLY = 6;
    public const int WEB = 13;
    public const int SPIDER_BODY = 7;
    public const int SPIDER_LEG = 1002;
    public const int RUNE_RECEIVER = 1;
    public const int ROTATOR = 12;
    public const int FLOOR = 2;
    public const int FOG = 10;
    public const int CRATE = 8;
    public const int EMPTY = 33;
    public const int CHAMELEON = 9;
    public const int GENERATOR = 23;
    public const int CATERPILLAR_RECEIVER = 22;
    public const int CATERPILLAR_ROAD = 34;
    public const int CAT = 25;
    public const int CAT_CONSUMPTION = 1003;
    public const int WHALE = 27;
    public const int WHALE_CONSUMPTION = 1004;
    public const int SPRAWLER = 26;
    public const int SHELL_LEAF = 28;
    public const int BELKA = 30;
    public const int BELKA_CONSUMPTION = 1005;
    public const int PRE_GENERATED_NUT = 31;
    public const int JUG = 35;
}
