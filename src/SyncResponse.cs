/*
 * Mirrors the sync reply as nested serializable classes whose field names must match the reply's
 * keys. It holds the player's id, name, level and timestamps, plus sections for battle, billing,
 * geo-IP, platform profile, friends and currency. RequestSync reads every sync reply into this
 * type. Each nested class carries [Serializable] so it can be filled as a field of its parent.
 */
using System;

[Serializable]
public class SyncResponse
{
    public int _id;
    public string name;
    public int level;
    public string platformId;
    public long creation;
    public long lastAuth;
    public long lastSeen;

    public SyncBattle battle;
    public SyncBilling billing;
    public SyncGeoIp geoIp;
    public SyncPlatform platform;
    public SyncFriends friends;
    /// <summary>
    /// Reuses PlayerData's Currency type, so changing that type changes how this section is read.
    /// </summary>
    public PlayerData.Currency currency;

    [Serializable]
    public class SyncBilling
    {
        public SyncBillingDrop drop;

        public object[] boughtBankTypes;

        public object[] boughtActions;

        public float paid;
        public float max;
        public int count;
        public long lastPaid;
        public object log;

        [Serializable]
        public class SyncBillingDrop
        {
            public long stamp;
            public int bankId;

            public object data;
        }
    }

    [Serializable]
    public class SyncGeoIp
    {
        public string continent;
        public string country;
        public string city;
        public string zone;
        public string subdivision;
        public SyncLocation location;

        /// <summary>
        /// Has no fields, so nothing sent under location is kept after deserialization.
        /// </summary>
        [Serializable]
        public class SyncLocation
        {
        }
    }

    [Serializable]
    public class SyncPlatform
    {
        public string name;
        public int age;
        public string id;
        public string sig;
        public string firstName;
        public string lastName;
        public string birthdate;
        public string sex;
        public string avatar;
        public string country;
        public string city;
        public object currency;
    }

    [Serializable]
    public class SyncFriends
    {
        public int[] app;
        public int invited;
        public int invitedSent;
        public int[] invitedPids;
        public int all;
        public SyncFriendsInviter inviter;

        [Serializable]
        public class SyncFriendsInviter
        {
            public string platformId;
            public string registerRef;
            public long registerStamp;
        }
    }

    [Serializable]
    public class SyncBattle
    {
        /// <summary>
        /// items is object[], so battle entries here come without a typed shape, unlike
        /// BattleGetResponse's BattleItem list.
        /// </summary>
        public object[] items;
        public long stamp;
    }
}
