using System;
using System.Collections.Generic;
using _GarmeRel.Scripts.Server.Requests;
using UnityEngine;

namespace Garmerel.Native.Crossplatform
{
    /// <summary>
    /// The player's persistent unique id. When none is stored, the game server registers one
    /// (RequestRegister). Every GenerateUniqueId caller is called back; an empty UniqueId then
    /// means the registration failed.
    /// </summary>
    public static class SharedPrefs
    {
        private const string UNIQUE_ID_KEY = "UniqueId";

        public static string UniqueId { get; private set; }

        /// <summary>
        /// True when the id was registered in this run.
        /// </summary>
        public static bool isNewRegister { get; private set; }

        private static readonly List<Action> _waitingCallbacks = new List<Action>();
        private static bool _isRegistering;

        public static void Init()
        {
            UniqueId = PlayerPrefs.GetString(UNIQUE_ID_KEY, string.Empty);
        }

        /// <summary>
        /// knownId, when not empty and no id is stored yet, is kept as the id without registering.
        /// </summary>
        public static void GenerateUniqueId(string knownId, Action callback)
        {
            if (string.IsNullOrEmpty(UniqueId))
            {
                Init();
            }

            if (string.IsNullOrEmpty(UniqueId) && !string.IsNullOrEmpty(knownId))
            {
                SaveUniqueId(knownId);
            }

            if (!string.IsNullOrEmpty(UniqueId))
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            if (callback != null)
            {
                _waitingCallbacks.Add(callback);
            }

            // Callers arriving while the registration runs wait for its answer.
            if (_isRegistering)
            {
                return;
            }

            _isRegistering = true;
            RequestRegister.Send(response =>
            {
                if (response != null && !string.IsNullOrEmpty(response.platformId))
                {
                    SaveUniqueId(response.platformId);
                    isNewRegister = true;
                }
                OnRegisterDone();
            }, OnRegisterDone);
        }

        private static void SaveUniqueId(string id)
        {
            UniqueId = id;
            PlayerPrefs.SetString(UNIQUE_ID_KEY, id);
            PlayerPrefs.Save();
        }

        private static void OnRegisterDone()
        {
            _isRegistering = false;

            Action[] callbacks = _waitingCallbacks.ToArray();
            _waitingCallbacks.Clear();
            foreach (Action callback in callbacks)
            {
                callback();
            }
        }
    }
}
