using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Garmerel.Native.Crossplatform
{
    /// <summary>
    /// Build and platform information, and the connectivity check against the game server.
    /// </summary>
    public static class DeviceInfo
    {
#if UNITY_IPHONE
        public const string Platform = "ios";
#else
        public const string Platform = "and";
#endif

        /// <summary>
        /// The build's version name, e.g. "1.4.2".
        /// </summary>
        public static string BundleVersion { get; private set; }

        /// <summary>
        /// Numeric build version made from the version name: major * 10000 + minor * 100 + patch,
        /// so "1.4.2" gives 10402 and later builds always compare greater.
        /// </summary>
        public static int VersionCode { get; private set; }

        public static void Init()
        {
            BundleVersion = Application.version;
            VersionCode = ParseVersionCode(BundleVersion);
        }

        private static int ParseVersionCode(string version)
        {
            int code = 0;
            string[] parts = (version ?? string.Empty).Split('.');
            for (int i = 0; i < 3; i++)
            {
                int part = 0;
                if (i < parts.Length)
                {
                    int.TryParse(parts[i], out part);
                }
                code = code * 100 + part;
            }
            return code;
        }

        /// <summary>
        /// Probes the game server; onOk runs when it answers at all (any HTTP status), onFail when
        /// it cannot be reached. Exactly one of them is called, on a later frame.
        /// </summary>
        public static void CheckInternet(Action onOk, Action onFail)
        {
            MainBehavior.Instance.StartCoroutine(CheckInternetCoroutine(onOk, onFail));
        }

        private static IEnumerator CheckInternetCoroutine(Action onOk, Action onFail)
        {
            bool isReachable;

            using (UnityWebRequest request = UnityWebRequest.Get(GetServerUrl()))
            {
                yield return request.SendWebRequest();
                isReachable = !request.isNetworkError;
            }

            if (isReachable)
            {
                if (onOk != null)
                {
                    onOk();
                }
            }
            else if (onFail != null)
            {
                onFail();
            }
        }

        /// <summary>
        /// The api address once the canvas has given it, else the initial address.
        /// </summary>
        private static string GetServerUrl()
        {
            string url = string.IsNullOrEmpty(Main.apiUrl) ? Main.initialUrl : Main.apiUrl;
            return url.Contains("://") ? url : "https://" + url;
        }

        public static class Android
        {
            public static AndroidJavaObject GetUnityActivity()
            {
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                }
            }
        }
    }
}
