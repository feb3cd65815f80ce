/*
 * Immutable record of one console log entry. It keeps the full message, a copy cut to at most 200
 * characters, the stack trace, and a type and color that the constructor picks once from the given
 * palette.
 */
using UnityEngine;

public struct ConsoleItem {

    private readonly string _message;
    private readonly string _stripMessage;
    private readonly string _stackTrace;
    private readonly EConsoleType _type;
    private readonly Color _color;

    const int MESSAGE_LENGTH_LIMIT = 200; 

    #region Constructors
    public ConsoleItem (string message, string stackTrace, EConsoleType type, Garmerel.Log.Widget.ConsoleWidget.OutputColor color) {
        _message = message;
        // Min keeps the cut within range. A 50-character message stays whole, and a 350-character
        // one keeps its first 200. A null message throws here on Length.
        _stripMessage = message.Substring(0, System.Math.Min(message.Length, MESSAGE_LENGTH_LIMIT));
        _stackTrace = stackTrace;

        // Assert and Exception both fold into Error, so Type only ever holds Log, Warning or
        // Error. Any unlisted value falls back to Log with the Log color.
        switch (type) {
            case EConsoleType.Log:
                _color = color.Log;
                _type = EConsoleType.Log;
                break;
            case EConsoleType.Assert:
                _color = color.Error;
                _type = EConsoleType.Error;
                break;
            case EConsoleType.Warning:
                _color = color.Warning;
                _type = EConsoleType.Warning;
                break;
            case EConsoleType.Error:
                _color = color.Error;
                _type = EConsoleType.Error;
                break;
            case EConsoleType.Exception:
                _color = color.Error;
                _type = EConsoleType.Error;
                break;
			default:
				_color = color.Log;
				_type = EConsoleType.Log;
				break;
        }
    }
    #endregion

    #region Properties
    public string Message {
        get {
            return _message;
        }
    }

    public string StripMessage {
        get {
            return _stripMessage;
        }
    }

    public string StackTrace {
        get {
            return _stackTrace;
        }
    }

    public EConsoleType Type {
        get {
            return _type;
        }
    }

    public Color Color {
        get {
            return _color;
        }
    }
    #endregion
}
