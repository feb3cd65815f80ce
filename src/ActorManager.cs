/*
 * Keeps one ActorCollection per actor type, created on demand and kept sorted by priority, and
 * drives them each frame. Update walks the collections in priority order and updates each unstable
 * one. OnEndTurnAfterSwap starts a new turn in all of them, and IsStable is true only when every
 * collection is stable.
 */
using System;
using System.Collections.Generic;

public class ActorManager
{
    private readonly List<ActorCollection> _collections = new List<ActorCollection>();
    private FieldData _field;

    public void Init(FieldData field)
    {
        _field = field;
    }

    public void Update(int timePassed)
    {
        for (var i = 0; i < _collections.Count; i++)
        {
            // Stable collections are skipped, and the first unstable one without cross-class
            // concurrency ends the pass. For example, with unstable timer bombs (1) and locust
            // generators (3), both update, but fog at 4 waits.
            if (!_collections[i].IsStable)
            {
                _collections[i].Update();
                if (!_collections[i].allowsCrossClassConcurrency)
                {
                    break;
                }
            }
        }
    }

    public void Clear()
    {
        foreach (var collection in _collections)
        {
            collection.Clear();
        }
        _collections.Clear();
    }

    public bool IsStable
    {
        get
        {
            foreach (var collection in _collections)
            {
                if (!collection.IsStable)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public void Add(IActor actor)
    {
        actor.Manager = this;

        GetCollectionByActor(actor).Add(actor);
    }

    public void Remove(IActor actor)
    {
        GetCollectionByActor(actor).Remove(actor);
    }

    private ActorCollection GetCollectionByActor(IActor actor)
    {
        for (var i = 0; i < _collections.Count; i++)
        {
            if (actor.GetType() == _collections[i].type)
            {
                return _collections[i];
            }
        }

        var collection = ActorCollectionFactory.GetCollection(actor, _field);

        _collections.Add(collection);
        collection.Init(_field);
        // Factory priorities differ per type, so ties do not arise here, and the sort keeps the
        // ascending order that Update relies on.
        _collections.Sort(delegate (ActorCollection a, ActorCollection b)
        {
            if (a.priority == b.priority)
            {
                return 0;
            }
            return a.priority > b.priority ? 1 : -1;
        });

        return collection;
    }

    public void OnEndTurnAfterSwap()
    {
        foreach (var collection in _collections)
        {
            collection.OnStartNewTurn();
        }
    }
}
