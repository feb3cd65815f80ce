/// <summary>
/// Marks its cell as a locust receiver and registers the cell with the swap manager before base
/// initialisation. It holds a visibility flag that Hide and Show toggle, and each toggle notifies
/// the view listener.
/// </summary>
public class LocustReceiverCED : BaseCellElementData
{
    private bool _isVisible;

    public LocustReceiverCED()
    {
      
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        field.swapManager.AddLocustReceiverCell(parentCell);
        base.Init(parentCell, field, param);
        _parentCell.hasLocustReceiver = true;
    }

    public override void OnRemovedFromCell()
    {
        _parentCell.hasLocustReceiver = false;
    }

    public void Hide()
    {
        _isVisible = false;
        if (listener != null)
        {
            listener.OnElementSpecificDataChanged();
        }
    }

    public void Show()
    {
        _isVisible = true;
        if (listener != null)
        {
            listener.OnElementSpecificDataChanged();
        }
    }

    public bool IsVisible
    {
        get { return _isVisible; }
    }
    
    /// <summary>
    /// Visibility isn't saved, so a restored receiver starts with the default false, hidden.
    /// </summary>
    public override CEDParamStruct SaveToObject()
    {
        var result = new CEDParamStruct
        {
            id = _libItem.id
        };
        return result;
    }
}
