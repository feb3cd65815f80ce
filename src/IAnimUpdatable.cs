using System.Collections.Generic;

/// <summary>
/// An animation that an AnimUpdater ticks. It owns the one list node it is kept in, so it can be
/// plugged into one updater at a time.
/// </summary>
public interface IAnimUpdatable
{
    bool IsPlugedIn { get; set; }

    /// <summary>
    /// The updater it is plugged into, or null once it is taken out.
    /// </summary>
    AnimUpdater Updater { set; }

    LinkedListNode<IAnimUpdatable> GetNode();

    void Update(int timePassed);

    bool IsComplete();

    /// <summary>
    /// Jumps to the end state at once.
    /// </summary>
    void ForceComplete();
}
