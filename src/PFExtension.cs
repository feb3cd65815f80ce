/*
 * Gathers stateless helpers for number formatting and clamping, list and dictionary reordering,
 * random picks, AudioSource playback, Unix-time conversion, date strings and reflection reads of
 * instance fields. The time helpers count from UNIX_EPOCH and read the clock through the private
 * UtcNow and Local properties. ShiftToNextDay combines GetUtcDateTime and GetTimestamp to move a
 * moment out of the local 23:00–09:59 window, and MissNightTime applies that shift to an interval
 * measured from now.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// My PetFlow solution extensions.
/// </summary>
public static class PFExtension
{
    #region TOOLS:

    public static string ToString(this float input, string format, bool truncateZeroesAtEnd)
    {
        string result = input.ToString(format);
        // Assumes a dot as decimal separator; a result without one has no fraction to strip.
        if (!truncateZeroesAtEnd || result.IndexOf('.') < 0)
            return result;

        char[] arrResult = result.ToCharArray();

        // Trailing zeros are cut one character at a time by copying into an array one shorter, and
        // the dot stops the loop at the latest. For example, "1.500" becomes "1.5", and "2.000"
        // becomes "2." here and then "2" once the dot is dropped below.
        while (arrResult[arrResult.Length - 1] == '0')
        {
            char[] arrDummy = new char[arrResult.Length - 1];
            Array.Copy(arrResult, arrDummy, arrResult.Length - 1);
            arrResult = arrDummy;
        }

        if (arrResult[arrResult.Length - 1] == '.')
        {
            char[] arrDummy = new char[arrResult.Length - 1];
            Array.Copy(arrResult, arrDummy, arrResult.Length - 1);
            arrResult = arrDummy;
        }

        return new string(arrResult);
    }

    public static float ToLimited(this float input, float from, float to)
    {
        // Min against to runs first, so when from exceeds to the result is from; ToLimited(3, 5,
        // 1) gives 5.
        return Mathf.Max(from, Mathf.Min(to, input));
    }

    public static float Pow(this float input, float n)
    {
        return Mathf.Pow(input, n);
    }

    public static float Pow(this float input, int n)
    {
        return Mathf.Pow(input, n);
    }

    /// <summary>
    /// The y of x on the line through (x0, y0) and (x1, y1), e.g. (0, 10, 100, 20, 50) gives 15.
    /// </summary>
    public static float LinearInterp(float x0, float y0, float x1, float y1, float x)
    {
        // Equal x0 and x1 divide by zero, which in float gives infinity or NaN rather than an
        // exception.
        return y0 + (y1 - y0) * (x - x0) / (x1 - x0);
    }

    /// <summary>
    /// round vector floats to corresponding ints, that represent vector pixels coords.
    /// </summary>
    public static Vector3 Round(this Vector3 input)
    {
        return new Vector3(Mathf.Round(input.x), Mathf.Round(input.y), Mathf.Round(input.z));
    }

    public static float ScaleDiff(this Bounds input, Bounds bounds)
    {
        // Each axis gives how many times input must grow to match bounds. z is ignored and the
        // larger ratio wins: input 2×4 against bounds 4×4 gives 2 and 1, so 2.
        float scaleX = bounds.size.x / input.size.x;
        float scaleY = bounds.size.y / input.size.y;
        return Mathf.Max(scaleX, scaleY);
    }

    /// <summary>
    /// Return all indexes of element in array.
    /// </summary>
    public static int[] AllIndexesOf<T>(this T[] input, T elem)
    {
        var indexes = new List<int>();

        for (int i = 0; i < input.Length; i++ )
        {
            // Equals is called on the element, so a null element throws NullReferenceException.
            // Indexes are collected in ascending order.
            if (input[i].Equals(elem))
                indexes.Add(i);
        }
        return indexes.ToArray();
    }

    /// <summary>
    /// Fisher-Yates shuffle
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int elemCount = list.Count;

        while (elemCount > 1)
        {
            elemCount--;
            // Int Random.Range excludes its upper bound, so elemCount + 1 lets an element stay in
            // place, which an unbiased Fisher-Yates pass needs.
            int randomIndex = UnityEngine.Random.Range(0, elemCount + 1);
            T value = list[randomIndex];
            list[randomIndex] = list[elemCount];
            list[elemCount] = value;
        }
    }

    /// <summary>
    /// Return random element from List.
    /// </summary>
    /// <returns>Random element from <see cref="IList{T}"/></returns>
    public static T GetRandomElement<T>(this IList<T> list)
    {
        // An empty list gives default(T) instead of throwing.
        return list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : default(T);
    }

    /// <summary>
    /// Return and remove element with last index.
    /// </summary>
    public static T Pop<T>(this List<T> list)
    {
        // An empty list makes this -1, and the indexer then throws ArgumentOutOfRangeException.
        int lastIndex = list.Count - 1;
        var elem = list[lastIndex];
        list.RemoveAt(lastIndex);
        return elem;
    }

    /// <summary>
    /// Re-arange element to set <param name="first"></param> objects to the first indexes in list.
    /// </summary>
    public static void SetToFirst<T>(this List<T> list, T[] first)
    {
        var firstIndexes = new List<T>(1);

        // Matches are gathered first because changing a list inside foreach throws. They keep
        // their order from list, not from first. Duplicates move as well, since each Remove drops
        // one occurrence: [a, b, c, d] with first [d, b] becomes [b, d, a, c].
        foreach(var item in list)
        {
            if(first.Contains(item))
                firstIndexes.Add(item);
        }

        foreach (var item in firstIndexes)
            list.Remove(item);

        list.InsertRange(0, firstIndexes);
    }

    public static void ToDebugLog<T>(this IList<T> collection, string title)
    {
        if (!string.IsNullOrEmpty(title))
            Debug.Log(title);

        foreach (var elem in collection)
            Debug.Log(elem.ToString());
    }

    public static string toString<T>(this IList<T> collection, string separator = "\n")
    {
        string str = string.Empty;

        int count = collection.Count;
        for (int i = 0; i < count; i++)
        {
            // The separator goes only between elements, so [1, 2, 3] with ", " gives "1, 2, 3",
            // and an empty list gives an empty string.
            str += collection[i].ToString() + ((i < count - 1) ? separator : string.Empty);
        }

        return str;
    }

    /// <summary>
    /// Return first created value in dictionary.
    /// </summary>
    /// <returns>First created value.</returns>
    public static TValue FirstValue<TKey, TValue>(this Dictionary<TKey, TValue> dict)
    {
        // Dictionary promises no enumeration order, so "first" is whatever pair the enumerator
        // yields first.
        var enumerator = dict.GetEnumerator();
        enumerator.MoveNext();
        return enumerator.Current.Value;
    }

    /// <summary>
    /// Makes first objects in dictionary from another dictionary.
    /// </summary>
    /// <typeparam name="TKey">dictionaty key type</typeparam>
    /// <typeparam name="TValue">dictionary value type</typeparam>
    /// <param name="dict">dictionary</param>
    /// <param name="first">first objects</param>
    public static void SetToFirst<TKey, TValue>(this Dictionary<TKey, TValue> dict, Dictionary<TKey, TValue> first)
    {
        var firstObjects = new Dictionary<TKey, TValue>();

        foreach (var pair in dict)
        {
            // Only the keys of first matter; the values kept are the ones already in dict.
            if(first.ContainsKey(pair.Key))
                firstObjects.Add(pair.Key, pair.Value);
        }

        foreach (var pair in firstObjects)
            dict.Remove(pair.Key);

        foreach (var elem in dict)
            firstObjects.Add(elem.Key, elem.Value);

        // The new order exists only as the sequence of Add calls after Clear: matched keys first,
        // then the rest, each group in dict's earlier enumeration order.
        dict.Clear();

        foreach(var elem in firstObjects)
            dict.Add(elem.Key, elem.Value);
    }

    #endregion

    public static void PlaySFX(this AudioSource source, AudioClip clip)
    {
        if (clip != null)
            PlaySFX(source, clip, 1f);
    }

    public static void PlaySFX(this AudioSource source)
    {
        source.PlaySFX(source.clip);
    }

    public static void PlaySFX(this AudioSource source, AudioClip clip, float volume)
    {
        // PlayOneShot leaves source.clip untouched and lets sounds overlap, while PlayMusic
        // replaces the clip and restarts playback.
        if (clip != null)
            source.PlayOneShot(clip, volume);
    }

    public static void PlayMusic(this AudioSource source, AudioClip clip)
    {
        source.clip = clip;
        source.Play();
    }

    #region TIME

    private static DateTime UtcNow
    {
        get
        {
            return DateTime.UtcNow;
        }
    }

    private static DateTime Local
    {
        get { 
            return DateTime.Now;
        }
    }

    public static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static int GetTimestamp()
    {
        return GetTimestamp(UtcNow);
    }

    public static int GetLocalTimestamp()
    {
        // DateTime subtraction ignores Kind, so a local time minus the UTC epoch counts the local
        // wall-clock reading as if it were UTC. The result therefore differs from GetTimestamp by
        // the zone offset.
        return GetTimestamp(PFExtension.Local);
    }

    /// <summary>
    /// Returns the timestamp of the start of the current UTC day.
    /// </summary>
    public static int GetDatestamp()
    {
        var days = GetDay();
        // Whole UTC days since the epoch times 86,400, with the partial day dropped by the cast in
        // GetDay; day 19000 gives 1,641,600,000.
        return days * 24 * 60 * 60;
    }

    public static int GetDay()
    {
        return (int)(UtcNow - UNIX_EPOCH).TotalDays;
    }

    public static int GetTimestamp(DateTime dateTime)
    {
        return (int)(dateTime - UNIX_EPOCH).TotalSeconds;
    }

    public static DateTime GetUtcDateTime(double timestamp)
    {
        DateTime result = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        result = result.AddSeconds(timestamp);
        return result;
    }

    public static int ShiftToNextDay(int timestamp)
    {
        DateTime datetime = PFExtension.GetUtcDateTime(timestamp);
        datetime = datetime.ToLocalTime();
        // Local hours 23:00–09:59 move to ten o'clock, and seconds are kept. At hour 23 the
        // minutes are dropped and 11 hours are added, so 23:45:30 becomes 10:00:30 the next day.
        // Before 10 the minutes are dropped and the missing hours are added, so 03:20:00 becomes
        // 10:00:00. Any other hour returns timestamp unchanged.
        if (datetime.Hour >= 23) {
            datetime = datetime.AddMinutes(-datetime.Minute);
            datetime = datetime.AddHours(11);
        }
        else if (datetime.Hour < 10) {
            datetime = datetime.AddMinutes(-datetime.Minute);
            datetime = datetime.AddHours(10 - datetime.Hour);
        } else {
			return timestamp;
        }
		// ToUniversalTime is needed because GetTimestamp subtracts the UTC epoch without looking
		// at Kind.
		return PFExtension.GetTimestamp(datetime.ToUniversalTime());
    }

    public static long GetTimestampInMilliseconds()
    {
        return (long)(UtcNow - UNIX_EPOCH).TotalMilliseconds;
    }

    /// <summary>
    /// Return date string in format: [YYYY-MM-DD]
    /// </summary>
    public static string GetDateFormat()
    {
        var dateTime = UtcNow;
        return string.Format("{0}-{1}-{2}", dateTime.Year, dateTime.Month.ToString("00"), dateTime.Day.ToString("00"));
    }

    /// <summary>
    /// Return date string in format: [YYYY-MM-DD HH:mm:ss]
    /// </summary>
    public static string GetDateTimeFormat()
    {
        var dateTime = UtcNow;
        return string.Format("{0}-{1}-{2} {3}:{4}:{5}", dateTime.Year, dateTime.Month.ToString("00"), dateTime.Day.ToString("00")
            , dateTime.Hour.ToString("00"), dateTime.Minute.ToString("00"), dateTime.Second.ToString("00"));
    }

    /// <summary>
    /// Seconds to time string.
    /// </summary>
    public static string SecondsToTime(int seconds, bool showHours = false, bool showMinutes = true, bool showSeconds = true)
    {
        TimeSpan time = TimeSpan.FromSeconds(seconds);

        var dateTime = string.Empty;
        if (showHours)
            dateTime += string.Format("{00:00}", time.Hours) + ":";
        
        if (showMinutes)
            dateTime += string.Format("{00:00}", time.Minutes) + ":";
        
        if (showSeconds)
            dateTime += string.Format("{00:00}", time.Seconds);
        
        return dateTime.TrimEnd(':');
    }

    /// <summary>
    /// Seconds to time string with whole days in front when showDays is set, e.g. "1:02:03:04".
    /// </summary>
    public static string SecondsToTime(int seconds, bool showDays, bool showHours, bool showMinutes, bool showSeconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        // Days are not padded. The combined string is trimmed again, so showing days alone gives
        // "1" rather than "1:".
        var dateTime = showDays ? time.Days + ":" : string.Empty;
        return (dateTime + SecondsToTime(seconds, showHours, showMinutes, showSeconds)).TrimEnd(':');
    }

    /// <summary>
    /// Local date and time of a UTC timestamp in seconds.
    /// </summary>
    public static DateTime TimestampToDateTime(int timestamp)
    {
        return GetUtcDateTime(timestamp).ToLocalTime();
    }

    /// <summary>
    /// Moves a delay in seconds from now so that it does not end at night (see ShiftToNextDay).
    /// </summary>
    public static void MissNightTime(ref int interval)
    {
        int now = GetTimestamp();
        // The interval becomes a deadline, is shifted, and becomes an interval again. At 22:00
        // local, 7200 seconds ends at 00:00, which moves to 10:00, so interval becomes 43200.
        interval = ShiftToNextDay(now + interval) - now;
    }

    public static string GetDateFormat(long stamp, bool milliseconds = false)
    {
        var dateTime = new DateTime();
        if (milliseconds)
        {
            // The stamp is added to midnight of 1 January 1970 without any zone conversion, so the
            // printed date is counted from that wall-clock midnight.
            dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddMilliseconds(stamp);
        }
        else
        {
            dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(stamp);
        }

        return string.Format("{0}-{1}-{2}", dateTime.Year, dateTime.Month.ToString("00"), dateTime.Day.ToString("00"));
    }

    public static string GetDateTimeFormat(long stamp, bool milliseconds = false, DateTimeKind dateTimeKind = DateTimeKind.Local)
    {
        var dateTime = new DateTime();
        if (milliseconds)
        {
            dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, dateTimeKind).AddMilliseconds(stamp);
        }
        else
        {
            dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, dateTimeKind).AddSeconds(stamp);
        }

        return string.Format("{0}-{1}-{2} {3}:{4}:{5}", dateTime.Year, dateTime.Month.ToString("00"), dateTime.Day.ToString("00")
            , dateTime.Hour.ToString("00"), dateTime.Minute.ToString("00"), dateTime.Second.ToString("00"));
    }
    #endregion

    #region REFLECTION

    /// <summary>
    /// Convert privat and public fields to <see cref="T"/>. 
    /// </summary>
    public static T GetReference<T>(object inObj, string fieldName) where T : class
    {
        // as T yields null both when the field is missing and when its value is not a T.
        return GetField(inObj, fieldName) as T;
    }
    #region private methods
    private static object GetField(object inObj, string fieldName)
    {
        object @value = null;
        // Only instance fields of the runtime type are searched, so private fields declared on a
        // base class are not found. A null inObj throws.
        var fieldInfo = inObj.GetType().GetField(fieldName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        if (fieldInfo == null)
            fieldInfo = inObj.GetType().GetField(fieldName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

        if (fieldInfo != null)
            @value = fieldInfo.GetValue(inObj);
        return @value;
    }
    #endregion

    #endregion
}
