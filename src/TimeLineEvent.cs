/*
 * Doubly linked node carrying a time stamp and a callback with its arguments. Load fills it; Clear
 * unlinks it and drops its references but leaves stamp until the next Load.
 */
using System;

public class TimeLineEvent
{
    public TimeLineEvent next;
    public TimeLineEvent prev;

    public int stamp;

    public Action<object[]> callback;
    public object[] callbackParams;

    public TimeLineEvent()
    {
    }

    public void Load(int stamp, Action<object[]> callback, object[] callbackParams)
    {
        this.callbackParams = callbackParams;
        this.callback = callback;
        this.stamp = stamp;
    }

    public void Clear()
    {
        next = null;
        prev = null;
        callback = null;
        callbackParams = null;
    }
}
