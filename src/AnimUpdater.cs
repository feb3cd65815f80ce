/*
 * Runs a set of animations every tick. Push appends an animation, Update steps the animations in
 * the order they were added, and an animation is dropped once it reports completion or is removed
 * explicitly. Each animation supplies its own list node, so the updater tracks membership through
 * that node and the animation's IsPlugedIn flag, without searching. The _nextNode cursor is shared
 * by the update loops and Remove, so an animation can remove itself, or a later one, while the
 * list is being walked.
 */
using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
public class AnimUpdater
{
    private readonly LinkedList<IAnimUpdatable> _list;
    /// <summary>
    /// Node that the running Update or ForceComplete loop visits next; Update resets it to null
    /// when it finishes.
    /// </summary>
    private LinkedListNode<IAnimUpdatable> _nextNode;

    public AnimUpdater()
    {
        _list = new LinkedList<IAnimUpdatable>();
    }

    /// <summary>
    /// Throws if the animation is already plugged in, because its single node cannot belong to two
    /// lists at once.
    /// </summary>
    public void Push(IAnimUpdatable animation)
    {
        if (!animation.IsPlugedIn)
        {
            _list.AddLast(animation.GetNode());
            animation.IsPlugedIn = true;
            animation.Updater = this;
        }
        else
        {
            throw new Exception("Animation is already pluged in.");
        }
    }

    public void Remove(IAnimUpdatable animation)
    {
        // A null argument takes the throwing branch too, with the same message.
        if (animation != null && animation.IsPlugedIn)
        {
            // If the node being removed is the one the loop visits next, the cursor moves past it
            // first; otherwise the loop would step onto a detached node.
            if (_nextNode != null && _nextNode.Value == animation)
            {
                _nextNode = animation.GetNode().Next;
            }
            _list.Remove(animation.GetNode());
            animation.IsPlugedIn = false;
            animation.Updater = null;
        }
        else
        {
            throw new Exception("Animation is not pluged in.");
        }
    }

    public void Update(int timePassed)
    {
        for (var node = _list.First; node != null; )
        {
            var animation = node.Value;
            // The successor is read before Update runs, so the animation's step may remove itself
            // or the next animation through Remove.
            _nextNode = node.Next;

            animation.Update(timePassed);

            // IsPlugedIn is checked again because the step itself may already have removed the
            // animation.
            if (animation.IsComplete() && animation.IsPlugedIn)
            {
                _list.Remove(node);
                animation.IsPlugedIn = false;
                animation.Updater = null;
            }
            node = _nextNode;
        }
        _nextNode = null;
    }

    public void ForceComplete()
    {
        for (var node = _list.First; node != null; )
        {
            var animation = node.Value;
            _nextNode = node.Next;
            // Every animation is forced to finish and is then unplugged, whatever IsComplete
            // reports.
            animation.ForceComplete();

            if (animation.IsPlugedIn)
            {
                _list.Remove(node);
                animation.IsPlugedIn = false;
                animation.Updater = null;
            }
            node = _nextNode;
        }
    }

    public bool IsEmpty
    {
        get { return _list.Count == 0; }
    }

    public bool HasAnimation(IAnimUpdatable animation)
    {
        var node = _list.First;
        // The cursor node is checked first; after that the whole list is scanned from the head.
        if (_nextNode != null && _nextNode.Value == animation)
        {
            return true;
        }
        while (node != null)
        {
            if (node.Value == animation)
            {
                return true;
            }
            node = node.Next;
        }
        return false;
    }
}
