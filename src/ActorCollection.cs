/*
 * Holds the actors of one type and plays them once per turn. It keeps a list, an index counting
 * how many actors have played this turn, and per-turn flags so the list is shuffled and then
 * sorted at most once per turn. OnStartNewTurn resets the index and flags. Update plays actors
 * and, once all have played, fires onComplete at most once per turn.
 */
using System;
using System.Collections.Generic;
using DorbeVans;

public class ActorCollection
{
    public Type type;
    public int priority;
    public Action onComplete;
    public bool isOrdered;
    public bool allowsConcurrency;
    public bool allowsCrossClassConcurrency;
    public bool shuffleBeforeUpdate;
    public Func<IActor, IActor, int> sortComparer;

    /// <summary>
    /// Stable once every actor in the list has played this turn and onComplete, if set, has already
    /// fired.
    /// </summary>
    public bool IsStable
    {
        get { return (onComplete == null || _onCompleteWasFired) && _list.Count == _nextToUpdateIndex; }
    }

    private bool _onCompleteWasFired;
    private List<IActor> _list;
    private int _nextToUpdateIndex;
    private bool _shuffleDone;
    private bool _sortIsDone;

    public void OnStartNewTurn()
    {
        _onCompleteWasFired = false;
        _sortIsDone = false;
        _shuffleDone = false;
        _nextToUpdateIndex = 0;
    }

    public void Init(FieldData field)
    {
        _list = new List<IActor>();
    }

    public void Add(IActor actor)
    {
        _list.Add(actor);
    }

    public void Remove(IActor actor)
    {
        var index = _list.IndexOf(actor);

        if (index == -1)
        {
            return;
        }

        // An actor before the index has already played, so the index shifts down with the list.
        // For [A,B,C] with index 1, removing A leaves [B,C] with index 0, and B is still played
        // next.
        if (index < _nextToUpdateIndex && _nextToUpdateIndex > 0)
        {
            _nextToUpdateIndex--;
        }
        _list.RemoveAt(index);
    }

    public void Update()
    {
        if (shuffleBeforeUpdate && !_shuffleDone)
        {
            _shuffleDone = true;
            _list.Shuffle();
        }

        if (isOrdered && !_sortIsDone)
        {
            _sortIsDone = true;
            Sort();
        }

        // Completion takes a whole Update call of its own, because the call that plays the last
        // actor does not also fire onComplete.
        if (!_onCompleteWasFired && _list.Count == _nextToUpdateIndex && onComplete != null)
        {
            _onCompleteWasFired = true;
            onComplete();
        }
        else
        {
            if (_list.Count == 0)
            {
                return;
            }

            if (!allowsConcurrency)
            {
                // The index moves before Play, so a Remove of this actor during Play finds it
                // below the index and steps the index back.
                _nextToUpdateIndex++;
                _list[_nextToUpdateIndex - 1].Play();
            }
            else
            {
                while (_nextToUpdateIndex < _list.Count)
                {
                    _nextToUpdateIndex++;
                    _list[_nextToUpdateIndex - 1].Play();
                }
            }
        }
    }

    private void Sort()
    {
        _list.Sort(delegate (IActor x, IActor y) { return sortComparer(x, y); });
    }

    public void Clear()
    {
        onComplete = null;
        _list = null;
    }
}
