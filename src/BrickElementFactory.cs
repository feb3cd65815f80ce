using System;

/// <summary>
/// Makes brick elements from their element ids (the ids share the cell element library).
/// </summary>
public static class BrickElementFactory
{
    public static bool IsBrickElement(int id)
    {
        return id == CellElementLibrary.ID_MARKER || id == CellElementLibrary.ID_STAR;
    }

    public static IBrickElement GetElementByID(int id)
    {
        switch (id)
        {
            case CellElementLibrary.ID_MARKER:
                return new MarkerBrickElement();
            case CellElementLibrary.ID_STAR:
                return new StarBrickElement();
        }

        throw new Exception("Unknown brick element id " + id);
    }
}
