/*
 * Provides a do-nothing brick animation that reports itself complete at once. An updater therefore
 * drops it after one Update. The node is created once and owned by the instance, and the Updater
 * setter discards its value.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
public class BaseBrickAnimation : IAnimUpdatable
{
    private bool _isPlugedIn;
    private readonly LinkedListNode<IAnimUpdatable> _node;

    public BaseBrickAnimation()
    {
        _node = new LinkedListNode<IAnimUpdatable>(this);
    }

    public virtual bool IsPlugedIn
    {
        get { return _isPlugedIn; }
        set { _isPlugedIn = value; }
    }

    public virtual void Update(int timePassed)
    {
        
    }

    public virtual bool IsComplete()
    {
        // Always complete, so AnimUpdater removes a plain instance after its first step.
        return true;
    }

    public virtual LinkedListNode<IAnimUpdatable> GetNode()
    {
        return _node;
    }

    public virtual void ForceComplete()
    {

    }

    public virtual AnimUpdater Updater
    {
        set
        {

        }
    }
}
