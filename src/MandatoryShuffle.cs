using System;

/// <summary>
/// A shuffle asked for while bricks still fall, swap or match. It waits among the field's delayed
/// effects, after all of them, plays once the board has settled and then takes itself out.
/// </summary>
public class MandatoryShuffle : IActor
{
    private readonly EffectsManager _effectsManager;
    private readonly Action<bool> _onDone;
    private ActorManager _manager;

    public MandatoryShuffle(EffectsManager effectsManager, Action<bool> onDone)
    {
        _effectsManager = effectsManager;
        _onDone = onDone;
    }

    public ActorManager Manager
    {
        get { return _manager; }
        set { _manager = value; }
    }

    public void Play()
    {
        _manager.Remove(this);
        _manager = null;
        _effectsManager.Shuffle(_onDone);
    }
}
