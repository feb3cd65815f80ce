/// <summary>
/// Level boost handling that MainLogic starts with the level and finishes with it.
/// </summary>
public interface IBoostLogic
{
    void Init();

    void Finish();
}
