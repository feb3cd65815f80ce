/*
 * One like-history entry: the liking and liked user ids, level, photo index and creation stamp,
 * with a nested name, platform id and level for the liker.
 */
using System;
using UnityEngine;

[Serializable]
public class RequestInstadesignLikesHistoryResponse
{
    public int fromUserId;
    public int userId;
    public int level;
    public int photoIndex;
    public long creation;
    public FromUserInfo fromUserInfo;

    [Serializable]
    public class FromUserInfo
    {
        public string name;
        public string platformId;
        public int level;
    }
}
