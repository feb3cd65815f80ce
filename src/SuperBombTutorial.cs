/// <summary>
/// Picks cell (4, 6) and the super bomb hit boost, then runs base initialization with both set.
/// </summary>
public class SuperBombTutorial : BoostTutorial
{
    public SuperBombTutorial(TutorialLibItem tutorial, int levelId) : base(tutorial, levelId)
    {
    }

    protected override void Init()
    {
        _cell = new Cell(4, 6);
        _boost = BoostLibrary.Instance.GetItem(BoostLibrary.ID_SUPER_BOMB_HIT);

        base.Init();
    }
}
