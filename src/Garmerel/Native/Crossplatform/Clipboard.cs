using UnityEngine;

namespace Garmerel.Native.Crossplatform
{
    public class Clipboard : MonoBehaviour
    {
        public static void Push(string message)
        {
            #if UNITY_EDITOR
            throw new System.Exception("Not implemented");
            #elif UNITY_ANDROID
            AndroidJavaObject activity = DeviceInfo.Android.GetUnityActivity ();
            activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
                var jo = activity.Call<AndroidJavaObject> ("getSystemService", "clipboard");

                var jc = new AndroidJavaClass ("android.content.ClipData");

                AndroidJavaObject ClipData = jc.CallStatic<AndroidJavaObject> ("newPlainText", "text", message);
                jo.Call ("setPrimaryClip", ClipData);
            }));
            #elif UNITY_IPHONE
            ClipboardIOS._SetText(message);
            #else
            throw new System.Exception("Not implemented");
            #endif
        }
    }
}
