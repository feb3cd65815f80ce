/// <summary>
/// View of a chameleon (ChameleonCED.chameleonListener): it has picked its next colour.
/// </summary>
public interface IChameleonListener
{
    void OnColorize();
}
