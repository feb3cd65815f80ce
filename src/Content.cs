using System;

/// <summary>
/// Text of a local notification: the title, the message and the short message for the status
/// bar.
/// </summary>
[Serializable]
public class Content
{
    public string title;
    public string message;
    public string shortMessage;
}
