/// <summary>
/// Something played once per turn by an ActorManager (delayed effects, timer bombs, locusts,
/// managers and cell elements). The manager sets itself into Manager when the actor is added.
/// </summary>
public interface IActor
{
    ActorManager Manager { get; set; }

    void Play();
}
