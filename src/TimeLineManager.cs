/*
 * Schedules delayed callbacks on a clock that Update advances by the amount it is given. Events
 * are kept in a doubly linked list sorted by absolute stamp. Update fires each due event in order,
 * and Clear drops all pending events and resets the clock to 0.
 */
using System;

public class TimeLineManager
{
	private TimeLineEvent _firstEvent;

	private TimeLineEvent _lastEvent;

	private int _currentStamp;

	private bool _isUpdateInProgress;

	public bool IsStable
	{
		get
		{
			return _firstEvent == null;
		}
	}

	public int CurrentTime
	{
		get
		{
			return _currentStamp;
		}
	}

	public TimeLineManager()
	{
	}

	public void Load()
	{
	}

	public void Update(int timmePassed)
	{
		_currentStamp += timmePassed;
		if (_firstEvent != null)
		{
			_isUpdateInProgress = true;
			// The head is reread on each pass, so events unlinked or added by a callback are seen.
			// Each event is unlinked before its callback runs.
			for (TimeLineEvent next = _firstEvent; next != null; next = _firstEvent)
			{
				if (next.stamp > _currentStamp)
					break;
				_firstEvent = next.next;
				if (_firstEvent != null)
					_firstEvent.prev = null;
				else
					_lastEvent = null;
				next.callback(next.callbackParams);
				next.Clear();
			}
			_isUpdateInProgress = false;
		}
	}

	public void Add(int delay, Action<object[]> callback, params object[] callbackParams)
	{
		// During Update, an event with delay 0 or less runs at once instead of being queued.
		if (_isUpdateInProgress && delay <= 0)
		{
			callback(callbackParams);
			return;
		}
		delay += _currentStamp;
		TimeLineEvent tle = new TimeLineEvent();
		tle.Load(delay, callback, callbackParams);
		if (_firstEvent != null)
		{
			TimeLineEvent insertInSeat = _lastEvent;
			// Walks back from the tail past later stamps, so an equal stamp goes after existing
			// ones: with 10, 20, 20, a new 20 becomes fourth.
			while (insertInSeat != null && insertInSeat.stamp > tle.stamp)
				insertInSeat = insertInSeat.prev;
			if (insertInSeat != null)
			{
				tle.next = insertInSeat.next;
				tle.prev = insertInSeat;
				insertInSeat.next = tle;
				if (tle.next != null)
					tle.next.prev = tle;
				else
					_lastEvent = tle;
				return;
			}
			tle.next = _firstEvent;
			_firstEvent.prev = tle;
			_firstEvent = tle;
			return;
		}
		_firstEvent = tle;
		_lastEvent = tle;
	}

	public void Clear()
	{
		TimeLineEvent following;
		for (TimeLineEvent next = _firstEvent; next != null; next = following)
		{
			following = next.next;
			next.Clear();
		}
		_firstEvent = null;
		_lastEvent = null;
		_isUpdateInProgress = false;
		_currentStamp = 0;
	}
}
