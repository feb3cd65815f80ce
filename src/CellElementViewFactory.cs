/*
 * Maps a cell element's data type to a new view of the matching class, testing types in a fixed
 * order and returning the first match. Data types with no view here get null, and CellView skips
 * such elements.
 */
using UnityEngine;

public sealed class CellElementViewFactory
{
    public CellElementViewFactory()
    {
    }

    public static ICellElementView Create(BaseCellElementData element)
    {
        // Because is also matches derived types, if one listed data type derives from another,
        // whichever check comes first wins.
        if (element is ShellCED)
        {
            return new ShellCEV();
        }
        
        if (element is WebCED)
        {
            return new WebCEV();
        }

        if (element is TrashCED)
        {
            return new TrashCEV();
        }

        if (element is RuneReceiverCED)
        {
            return new RuneReceiverCEV();
        }

        if (element is GeneratorCED)
        {
            return new GeneratorCEV();
        }
        if (element is TreasureCED)
        {
            return new TreasureCEV();
        }
        if (element is CaterpillarReceiverCED) 
        {
            return new CaterpillarReceiverCEV();
        }
        if (element is CaterpillarRoadCED)
        {
            return new CaterpillarRoadCEV();
        }

        return null;
    }
}
