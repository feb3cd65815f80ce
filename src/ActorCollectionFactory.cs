/*
 * Builds the ActorCollection for an actor's type. It sets the update priority, whether actors play
 * one per update or all together, whether the list is shuffled or sorted each turn, whether later
 * collections may update in the same pass, and what runs when the collection finishes.
 * ActorManager calls GetCollection the first time it meets an actor of a type and sorts
 * collections by ascending priority, so lower numbers update first. Fields left out of an
 * initializer keep their defaults of false or null.
 */
using System;

public class ActorCollectionFactory
{
    /// <summary>
    /// The checks use is, so an actor matching several of these types gets the collection of the
    /// first test it passes. Any other actor makes this throw.
    /// </summary>
    public static ActorCollection GetCollection(IActor actor, FieldData field)
    {
        if (actor is DelayedEffect)
        {
            return GetDelayedEffectsCollection();
        }
        else if (actor is TimerBombBrickState)
        {
            return GetTimerBombsCollection(field);
        }
        else if (actor is ChameleonCED)
        {
            return GetChameleonCollection(field);
        }
        else if (actor is RotatorCED)
        {
            return GetRotatorCollection(field);
        }
        else if (actor is FogManager)
        {
            return GetFogCollection(field);
        }
        else if (actor is LocustBrickState)
        {
            return GetLocustCollection(field);
        }
        else if (actor is LocustGeneratorCED)
        {
            return GetLocustGeneratorsCollection(field);
        }
        else if (actor is FlyCED)
        {
            return GetFlyCollection(field);
        }
        else if (actor is FlyManager)
        {
            return GetFlyManagerCollection(field);
        }
        else if (actor is StarManager)
        {
            return GetStarManagerCollection(field);
        }
        else if (actor is StarBrickElement)
        {
            return GetStarElementCollection(field);
        }
        else if (actor is MandatoryShuffle)
        {
            return GetMandatoryShuffleCollection(field);
        }

        throw new Exception("This actor type is not supported.");
    }

    private static ActorCollection GetDelayedEffectsCollection()
    {
        // Priority 0 puts delayed effects first. Since allowsCrossClassConcurrency keeps its
        // default false, ActorManager updates nothing after them until every delayed effect this
        // turn has played.
        ActorCollection collection = new ActorCollection
        {
            type = typeof(DelayedEffect),
            priority = 0,
            isOrdered = false,
            allowsConcurrency = false
        };
        return collection;
    }

    private static ActorCollection GetTimerBombsCollection(FieldData field)
    {
        // All timer bombs play in a single Update, and the next Update reports completion to the
        // timer bomb manager with false.
        ActorCollection collection = new ActorCollection
        {
            type = typeof(TimerBombBrickState),
            priority = 1,
            isOrdered = false,
            allowsConcurrency = true,
            allowsCrossClassConcurrency = true,
            onComplete = delegate ()
            {
                field.timerBombManager.OnTimerBombUpdateComplete(false);
            }
        };
        return collection;
    }

    private static ActorCollection GetChameleonCollection(FieldData field)
    {
        // Chameleons play one per Update in shuffled order. When all have played, a full match
        // pass is scheduled on the level timeline with a delay of 400 instead of running at once.
        ActorCollection collection = new ActorCollection
        {
            type = typeof(ChameleonCED),
            priority = 6,
            isOrdered = false,
            allowsConcurrency = false,
            onComplete = delegate ()
            {
                field.level.timeLineManager.Add(400, delegate (object[] param)
                {
                    field.matchManager.MatchEverything();
                });
            },
            shuffleBeforeUpdate = true,
            allowsCrossClassConcurrency = true
        };
        return collection;
    }

    private static ActorCollection GetRotatorCollection(FieldData field)
    {
        // Rotators all play together after shuffling, and the full match pass runs directly in
        // onComplete, unlike the delayed pass used for chameleons.
        ActorCollection collection = new ActorCollection
        {
            type = typeof(RotatorCED),
            priority = 5,
            isOrdered = false,
            allowsConcurrency = true,
            onComplete = delegate ()
            {
                field.matchManager.MatchEverything();
            },
            shuffleBeforeUpdate = true,
            allowsCrossClassConcurrency = true
        };
        return collection;
    }

    private static ActorCollection GetFogCollection(FieldData field)
    {
        // Fog manager actors play one per Update with no completion callback, so the collection is
        // stable as soon as each has played.
        ActorCollection collection = new ActorCollection
        {
            type = typeof(FogManager),
            priority = 4,
            isOrdered = false,
            allowsConcurrency = false,
            allowsCrossClassConcurrency = true
        };
        return collection;
    }

    private static ActorCollection GetLocustCollection(FieldData field)
    {
        // Locusts are never shuffled. They are sorted with LocustSortComparer on the first Update
        // of each turn, then play one at a time, with a match pass after the last.
        ActorCollection collection = new ActorCollection
        {
            type = typeof(LocustBrickState),
            priority = 2,
            isOrdered = true,
            sortComparer = LocustSortComparer,
            allowsConcurrency = false,
            onComplete = delegate ()
            {
                field.matchManager.MatchEverything();
            },
            shuffleBeforeUpdate = false,
            allowsCrossClassConcurrency = true
        };
        return collection;
    }

    private static int LocustSortComparer(IActor x, IActor y)
    {
        // The casts rely on every actor here being a LocustBrickState, which holds because
        // ActorManager files actors by their exact type.
        return LocustManager.LocustComparer((LocustBrickState)x, (LocustBrickState)y);
    }

    private static ActorCollection GetLocustGeneratorsCollection(FieldData field)
    {
        // Generators are not cross-class concurrent, so while they are unstable ActorManager stops
        // after updating them, and fog, rotators and later collections wait.
        ActorCollection collection = new ActorCollection
        {
            type = typeof(LocustGeneratorCED),
            priority = 3,
            isOrdered = false,
            allowsConcurrency = false,
            shuffleBeforeUpdate = true,
            allowsCrossClassConcurrency = false
        };
        return collection;
    }

    private static ActorCollection GetFlyCollection(FieldData field)
    {
        ActorCollection collection = new ActorCollection
        {
            type = typeof(FlyCED),
            priority = 7,
            isOrdered = false,
            allowsConcurrency = true,
            shuffleBeforeUpdate = true,
            allowsCrossClassConcurrency = true
        };
        return collection;
    }

    private static ActorCollection GetFlyManagerCollection(FieldData field)
    {
        // Like delayed effects, the fly manager leaves allowsCrossClassConcurrency false, so
        // collections after priority 8 wait until its actors have played.
        ActorCollection collection = new ActorCollection
        {
            type = typeof(FlyManager),
            priority = 8,
            isOrdered = false,
            allowsConcurrency = false,
            shuffleBeforeUpdate = false
        };
        return collection;
    }

    private static ActorCollection GetStarManagerCollection(FieldData field)
    {
        ActorCollection collection = new ActorCollection
        {
            type = typeof(StarManager),
            priority = 10,
            isOrdered = false,
            allowsConcurrency = true,
            allowsCrossClassConcurrency = true,
            shuffleBeforeUpdate = false
        };
        return collection;
    }

    private static ActorCollection GetStarElementCollection(FieldData field)
    {
        // Star elements use priority 9, so they update before the star manager at 10.
        ActorCollection collection = new ActorCollection
        {
            type = typeof(StarBrickElement),
            priority = 9,
            isOrdered = false,
            allowsConcurrency = true,
            allowsCrossClassConcurrency = true,
            shuffleBeforeUpdate = false
        };
        return collection;
    }

    private static ActorCollection GetMandatoryShuffleCollection(FieldData field)
    {
        // Priority 100 places the mandatory shuffle after every other collection here. It runs
        // only in a pass where no earlier unstable, non-concurrent collection has stopped the
        // loop.
        ActorCollection collection = new ActorCollection
        {
            type = typeof(MandatoryShuffle),
            priority = 100,
            isOrdered = false,
            allowsConcurrency = false,
            allowsCrossClassConcurrency = false,
            shuffleBeforeUpdate = false
        };
        return collection;
    }
}
