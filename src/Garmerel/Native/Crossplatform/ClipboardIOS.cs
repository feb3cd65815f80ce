using System.Runtime.InteropServices;

namespace Garmerel.Native.Crossplatform
{
    /// <summary>
    /// iOS side of Clipboard: the native plug-in puts the text on the pasteboard.
    /// </summary>
    public static class ClipboardIOS
    {
        [DllImport("__Internal")]
        public static extern void _SetText(string text);
    }
}
