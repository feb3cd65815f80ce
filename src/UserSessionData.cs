/*
 * Tracks the session count, session length and time between sessions. It persists the count, the
 * last end time and the register stamp as JSON under one PlayerPrefs key. LoadFromSave restores
 * them, BeginNewSession starts a session, and EndSession closes the session and saves.
 */
using System;
using PFExtensions;
using UnityEngine;

public class UserSessionData
{
    public const string PREFS_KEY = "SessionData";

    public int counter = 1;
    public long stamp;
    public long inactivity;
    public long duration;
    public int daysCountAfterRegister;

    private long _beginTime;
    private long _endTime;

    private SessionSaveData currentSave = new SessionSaveData();

    public long RegisterStamp { get; set; }

    public void BeginNewSession()
    {
        // Example: after loading with no save the count is 0, so the first session started here
        // makes it 1.
        this.counter++;
        _beginTime = PFExtension.GetTimestampInMilliseconds();
        // _endTime stays 0 until a session ends or a save with an end time is loaded; until then
        // inactivity keeps its previous value.
        if (_endTime > 0)
        {
            inactivity = PFExtension.GetTimestampInMilliseconds() - _endTime;
        }
    }

    public void EndSession()
    {
        _endTime = PFExtension.GetTimestampInMilliseconds();
        duration = _endTime - _beginTime;
        CreateSave();
    }

    public void Clear()
    {
        // Session times, stamp and daysCountAfterRegister are not reset, and nothing is saved.
        counter = 1;
        inactivity = 0;
        duration = 0;
        RegisterStamp = 0;
    }

    public void CreateSave()
    {
        SessionSaveData data = new SessionSaveData()
        {
            count = counter,
            endSessionTime = _endTime,
            registerStamp = RegisterStamp
        };
        SaveToPlayerPrefs(data);
    }

    public void LoadFromSave()
    {
        LoadFromPlayerPrefs();
        this.counter = currentSave.count;
        this._endTime = currentSave.endSessionTime;
        this.RegisterStamp = currentSave.registerStamp;
        // With no save, _endTime is 0 and inactivity is reported as zero.
        inactivity = _endTime > 0 ? PFExtension.GetTimestampInMilliseconds() - _endTime : 0;
    }

    public void LoadFromPlayerPrefs()
    {
        string data = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
        SessionSaveData objData = _GarmeRel.Scripts.Tools.JsonUtility.FromJson<SessionSaveData>(data);
        // A null parse result falls back to an empty save whose fields are all 0.
        currentSave = objData ?? new SessionSaveData();
    }

    public void SaveToPlayerPrefs(SessionSaveData data)
    {
        string objData = JsonUtility.ToJson(data);
        PlayerPrefs.SetString(PREFS_KEY, objData);
    }

    [Serializable]
    public class SessionSaveData
    {
        public int count;
        public long endSessionTime;
        public long registerStamp;
    }
}
