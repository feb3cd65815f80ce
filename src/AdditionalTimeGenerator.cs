/// <summary>
/// Limits of the additional-time special generator (id 8), kept with the field's snapshots.
/// </summary>
public class AdditionalTimeGenerator : BaseGenerator
{
    private FieldData _field;

    public void Init(FieldData field)
    {
        _field = field;
    }
}
