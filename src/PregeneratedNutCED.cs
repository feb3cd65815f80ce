/// <summary>
/// Marks a cell as holding a pregenerated nut and hands the nut to a shell leaf that is already
/// there. A leaf initialised later reads the flag instead.
/// </summary>
public class PregeneratedNutCED : BaseCellElementData
{
    public PregeneratedNutCED()
    {
      
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);

        if (parentCell.hasShellLeaf)
        {
            (parentCell.GetElementData(typeof(ShellLeafCED)) as ShellLeafCED).AddNut();
        }
        _parentCell.hasPregeneratedNut = true;
    }
}
