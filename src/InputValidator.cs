/*
 * Character filters for text input that return '\0' for rejected characters. A cleanup method
 * trims a string, strips those markers and falls back to a default when nothing remains.
 */
using UnityEngine;

public class InputValidator 
{
    const char NO_CHAR = '\0';

    public static char GetValidForUserName(char value)
    {
        bool isValid = char.IsLetterOrDigit(value) || char.IsWhiteSpace(value);
        return isValid ? value : NO_CHAR;
    }

    //названия дизайнов - предметов для валидации не только TextType.DesignName
    public static char GetValidForDesignName(char value)
    {
        bool isValid = char.IsLetterOrDigit(value) || char.IsWhiteSpace(value) || char.IsPunctuation(value);
        return isValid ? value : NO_CHAR;
    }


    public static string GetValidInputString(string sourceValue, string defaultValue)
    {
        // sourceValue must be non-null. Trim doesn't remove '\0', so "\0 " trims to "\0", becomes
        // empty, and returns defaultValue.
        string lineToParse = sourceValue.Trim();
        lineToParse = lineToParse.Replace(NO_CHAR.ToString(), string.Empty);

        return string.IsNullOrEmpty(lineToParse) ? defaultValue : lineToParse;
    }
}
