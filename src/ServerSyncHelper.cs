/*
 * Static helpers that wrap player data in small serializable payloads and hand them to
 * RequestSync.Send with optional success and error callbacks. NameSync and CoreSync read
 * Main.Instance.player and, when it is null, call onError and send nothing. EmptySync sends a null
 * payload, and BillingSync needs no player.
 */
using System;
using _GarmeRel.Scripts.Server.Requests;
using UnityEngine.Purchasing;

public class ServerSyncHelper
{
    #region Nested

    [Serializable]
    public class NameWrapper
    {
        public string name;
    }

    [Serializable]
    public class BillingWrapper
    {
        [Serializable]
        public struct Billing
        {
            public string place;
        }

        public Billing billing;

        /// <summary>
        /// Billing is a struct field, so this writes the wrapper's own copy.
        /// </summary>
        public BillingWrapper(string place)
        {
            billing.place = place;
        }
    }

    [Serializable]
    public class CoreWrapper
    {
        [Serializable]
        public struct Level
        {
            public int id;
            public int qty;
            public string matr;
        }

        /// <summary>
        /// Holds a reference to the player's Currency object, not a copy.
        /// </summary>
        public PlayerData.Currency currency;
        public int sessionId;
        public string oneSignalId;
        public Level levelData;
    }
    #endregion

    #region Public methods

    public static void EmptySync(Action<SyncResponse> onSuccess = null, Action onError = null)
    {
        RequestSync.Send(null, onSuccess, onError);
    }

    public static void NameSync(Action<SyncResponse> onSuccess = null, Action onError = null)
    {
        var player = Main.Instance.player;
        if (player == null)
        {
            if (onError != null)
                onError();
            return;
        }

        var data = new NameWrapper() {name = player.Name};
        RequestSync.Send(data, onSuccess, onError);
    }

    public static void CoreSync(Action<SyncResponse> onSuccess = null, Action onError = null)
    {
        var player = Main.Instance.player;
        if (player == null)
        {
            if (onError != null)
                onError();
            return;
        }

        // The payload carries the balances, the session counter, the last played level id with
        // level quantity and matrix, and the oneSignalId field.
        var data = new CoreWrapper()
        {
            currency = player.currentData.currency,
            sessionId = Main.Instance.session.counter,
            levelData = new CoreWrapper.Level()
            {
                id = player.LastPlayedLevelId,
                qty = player.currentData.levelQTY,
                matr = player.currentData.levelMatrix
            },
            oneSignalId = player.currentData.oneSignalId
        };

        RequestSync.Send(data, onSuccess, onError);
    }

    public static void BillingSync(string place, Action<SyncResponse> onSuccess = null, Action onError = null)
    {
        var data = new BillingWrapper(place);
        RequestSync.Send(data, onSuccess, onError);
    }
    #endregion
}
