/// <summary>
/// Timer bomb (3): a coloured brick counting its turns down each turn. Blowing it defuses it
/// (timer-bomb goal); one at zero blows the level (TimerBombBrickGenerator, restriction BOMB).
/// </summary>
public class TimerBombBrickState : BaseBrickState, IActor
{
    /// <summary>
    /// Turns left.
    /// </summary>
    public int count;

    public ActorManager Manager { get; set; }

    public override void Load(BrickData brick, BrickParams param)
    {
        base.Load(brick, param);
        if (param != null)
        {
            count = param.state != null ? param.state.count : param.count;
        }
        brick.field.actorManager.Add(this);
    }

    public void Play()
    {
        if (count <= 0)
        {
            return;
        }

        count--;
        if (_brick.listener != null)
        {
            _brick.listener.OnStateSpecificDataChanged();
        }
    }

    /// <summary>
    /// The continue offer of a failed BOMB restriction gives every bomb more turns.
    /// </summary>
    public void AddTurns(int turns)
    {
        count += turns;
        if (_brick.listener != null)
        {
            _brick.listener.OnStateSpecificDataChanged();
        }
    }

    public override void Clear()
    {
        if (Manager != null)
        {
            Manager.Remove(this);
            Manager = null;
        }
    }

    public override BrickStateSaveData SaveToObject()
    {
        BrickStateSaveData data = base.SaveToObject();
        data.count = count;
        return data;
    }
}
