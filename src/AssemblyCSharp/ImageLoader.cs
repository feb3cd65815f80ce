using System;
using System.Collections;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// Downloads an image from the static server (Main.staticUrl + url) on MainBehavior; the
    /// returned coroutine can be aborted, and then the callback never runs.
    /// </summary>
    public static class ImageLoader
    {
        public static Coroutine Load(string url, Action<Texture> onLoaded)
        {
            return MainBehavior.Instance.StartCoroutine(LoadRoutine(url, onLoaded));
        }

        public static void AbortLoading(Coroutine loading)
        {
            // While the application quits MainBehavior is not touched.
            if (MainBehavior.ApplicationIsQuitting) return;

            MainBehavior.Instance.StopCoroutine(loading);
        }

        /// <summary>
        /// A failed download answers null, so the caller can stop waiting for it.
        /// </summary>
        private static IEnumerator LoadRoutine(string url, Action<Texture> onLoaded)
        {
            var www = new WWW(Main.staticUrl + url);

            yield return www;

            Texture texture = null;
            if (string.IsNullOrEmpty(www.error))
            {
                texture = www.texture;
            }
            else
            {
                Debug.LogWarningFormat("ImageLoader: cannot load {0}: {1}", url, www.error);
            }

            onLoaded(texture);
        }
    }
}
