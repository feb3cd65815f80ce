// Stands in for the game server's (Garmerel design server) data and methods: players, their synced
// state, published designs and their photos, likes, design battles and billing callbacks, kept in
// memory and answered from there in the shapes the game's response classes read.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// The server's state. Every method runs under the server's lock.
    /// </summary>
    public class GameState
    {
        public class PlayerRecord
        {
            public int id;
            public string platformId;
            public string name = string.Empty;
            public string locale = string.Empty;
            public long creation, lastAuth, lastSeen;
            public int soft, hard;
            public int sessionId;
            public string oneSignalId = string.Empty;
            public int levelId, levelQty;
            public string levelMatrix = string.Empty;
            public string billingPlace = string.Empty;
            public long battleStamp;
        }

        public class WorkRecord
        {
            public string id;
            public int userId;
            public int level;
            public string title;
            public List<string> photos = new List<string>();
            public List<string> previews = new List<string>();
            public long creation;
        }

        public class LikeRecord
        {
            public int fromUserId, userId, level, photoIndex;
            public long creation;
        }

        public class BattleRecord
        {
            public int playerId;
            public long stamp;
            public int houseId, photoIndex;
            public WorkRecord[] works = new WorkRecord[2];
            public string[] titles = new string[2];
            public bool chosen;
        }

        public class BillingRecord
        {
            public int playerId;
            public string purchaseToken, packageName, productId;
            public int bankId;
            public bool verified;
            public long creation;
        }

        private class BattlePreset
        {
            public int room;
            public string title1, title2;
            public int like1, like2;
        }

        private const long DAY_MS = 24L * 60 * 60 * 1000;

        private readonly Dictionary<string, PlayerRecord> _players = new Dictionary<string, PlayerRecord>();
        private readonly List<WorkRecord> _works = new List<WorkRecord>();
        private readonly List<LikeRecord> _likes = new List<LikeRecord>();
        private readonly List<BattleRecord> _battles = new List<BattleRecord>();
        private readonly Dictionary<string, int> _battleVotes = new Dictionary<string, int>();
        private readonly Dictionary<int, BattlePreset> _battlePresets = new Dictionary<int, BattlePreset>();
        private readonly Random _random = new Random();
        private int _nextPlayerId = 1;
        private int _nextWorkId = 1;

        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly List<JObject> Logs = new List<JObject>();
        public readonly List<string> Stats = new List<string>();
        public readonly List<BillingRecord> Billing = new List<BillingRecord>();

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public PlayerRecord FindPlayer(string platformId)
        {
            PlayerRecord player;
            return platformId != null && _players.TryGetValue(platformId, out player) ? player : null;
        }

        private PlayerRecord FindPlayer(int id)
        {
            return _players.Values.FirstOrDefault(p => p.id == id);
        }

        public JObject Register(string locale)
        {
            var player = AddPlayer(Guid.NewGuid().ToString("N"), locale);
            return new JObject { ["platformId"] = player.platformId };
        }

        /// <summary>
        /// The player of that id. The stand-in keeps nothing between its runs, so an id it has not
        /// seen (kept by the game from an earlier run) is taken in as a player again.
        /// </summary>
        public PlayerRecord FindOrAddPlayer(string platformId, string locale)
        {
            if (string.IsNullOrEmpty(platformId))
            {
                return null;
            }
            return FindPlayer(platformId) ?? AddPlayer(platformId, locale);
        }

        private PlayerRecord AddPlayer(string platformId, string locale)
        {
            var player = new PlayerRecord
            {
                id = _nextPlayerId++,
                platformId = platformId,
                locale = locale ?? string.Empty,
                creation = Now()
            };
            _players[player.platformId] = player;
            return player;
        }

        /// <summary>
        /// Applies what the game sends in "game" (name, or currency, session and level, or the
        /// billing place) and answers the player's record.
        /// </summary>
        public JObject Sync(PlayerRecord player, string game, string locale)
        {
            long now = Now();
            if (!string.IsNullOrEmpty(locale))
            {
                player.locale = locale;
            }
            if (!string.IsNullOrEmpty(game))
            {
                var data = JObject.Parse(game);
                if (data["name"] != null)
                {
                    player.name = (string) data["name"];
                }
                var currency = data["currency"] as JObject;
                if (currency != null)
                {
                    player.soft = (int?) currency["soft"] ?? player.soft;
                    player.hard = (int?) currency["hard"] ?? player.hard;
                }
                if (data["sessionId"] != null)
                {
                    int sessionId = (int) data["sessionId"];
                    if (sessionId != player.sessionId)
                    {
                        player.lastAuth = now;
                    }
                    player.sessionId = sessionId;
                }
                if (data["oneSignalId"] != null)
                {
                    player.oneSignalId = (string) data["oneSignalId"] ?? string.Empty;
                }
                var level = data["levelData"] as JObject;
                if (level != null)
                {
                    player.levelId = (int?) level["id"] ?? player.levelId;
                    player.levelQty = (int?) level["qty"] ?? player.levelQty;
                    player.levelMatrix = (string) level["matr"] ?? string.Empty;
                }
                var billing = data["billing"] as JObject;
                if (billing != null)
                {
                    player.billingPlace = (string) billing["place"] ?? string.Empty;
                }
            }
            player.lastSeen = now;

            var paid = Billing.Where(b => b.playerId == player.id && b.verified).ToList();
            return new JObject
            {
                ["_id"] = player.id,
                ["name"] = player.name,
                ["level"] = player.levelId,
                ["platformId"] = player.platformId,
                ["creation"] = player.creation,
                ["lastAuth"] = player.lastAuth,
                ["lastSeen"] = player.lastSeen,
                ["battle"] = new JObject { ["stamp"] = player.battleStamp },
                ["billing"] = new JObject
                {
                    ["count"] = paid.Count,
                    ["lastPaid"] = paid.Count > 0 ? paid.Max(b => b.creation) : 0
                },
                ["currency"] = new JObject { ["soft"] = player.soft, ["hard"] = player.hard }
            };
        }

        public void AddLog(PlayerRecord player, RequestArgs args)
        {
            Logs.Add(new JObject
            {
                ["userId"] = player != null ? player.id : 0,
                ["index"] = args.Get("index"),
                ["type"] = args.Get("type"),
                ["doc"] = args.Get("doc")
            });
        }

        /// <summary>
        /// Publishes (or replaces) the player's design of a house; photos and previews are kept
        /// as static files.
        /// </summary>
        public JObject CreateWork(PlayerRecord player, RequestArgs args)
        {
            int level = args.RequireInt("level");
            List<byte[]> photos = args.GetFiles("photo");
            List<byte[]> previews = args.GetFiles("preview");
            if (photos.Count == 0)
            {
                return new JObject { ["status"] = false };
            }

            _works.RemoveAll(w => w.userId == player.id && w.level == level);
            var work = new WorkRecord
            {
                id = (_nextWorkId++).ToString("x24"),
                userId = player.id,
                level = level,
                title = args.Get("title") ?? string.Empty,
                creation = Now()
            };
            for (int i = 0; i < photos.Count; i++)
            {
                string photoUrl = "photos/" + work.id + "_" + i + ".jpg";
                Files[photoUrl] = photos[i];
                work.photos.Add(photoUrl);

                string previewUrl = photoUrl;
                if (i < previews.Count)
                {
                    previewUrl = "previews/" + work.id + "_" + i + ".jpg";
                    Files[previewUrl] = previews[i];
                }
                work.previews.Add(previewUrl);
            }
            _works.Add(work);
            return new JObject { ["status"] = true };
        }

        public JArray GetWorks(int userId)
        {
            var result = new JArray();
            foreach (var work in _works.Where(w => w.userId == userId).OrderBy(w => w.level))
            {
                var item = WorkJson(work, 0);
                item.Remove("_id");
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Newest first; "local" keeps the designs of players with the requester's locale.
        /// </summary>
        public JArray TopNew(PlayerRecord player, string filter, int skip, int limit)
        {
            IEnumerable<WorkRecord> works = _works;
            if (filter == "local")
            {
                works = works.Where(w => FindPlayer(w.userId).locale == player.locale);
            }
            else if (filter != "global")
            {
                throw new BadRequestException("unknown filter " + filter);
            }
            works = works.OrderByDescending(w => w.creation).ThenByDescending(w => w.id).Skip(skip);
            if (limit > 0)
            {
                works = works.Take(limit);
            }
            return new JArray(works.Select(w => WorkJson(w, 0)));
        }

        /// <summary>
        /// Designs liked in the period, most liked first; likes are those of the period, total
        /// those of all time.
        /// </summary>
        public JArray TopPopular(string period, int skip, int limit)
        {
            long days;
            switch (period)
            {
                case "day": days = 1; break;
                case "week": days = 7; break;
                case "month": days = 30; break;
                default: throw new BadRequestException("unknown period " + period);
            }
            long since = Now() - days * DAY_MS;

            var ranked = _works
                .Select(w => new { work = w, score = _likes.Count(l => IsLikeOf(l, w) && l.creation >= since) })
                .Where(x => x.score > 0)
                .OrderByDescending(x => x.score)
                .ThenByDescending(x => x.work.creation)
                .Skip(skip);
            if (limit > 0)
            {
                ranked = ranked.Take(limit);
            }

            var result = new JArray();
            foreach (var x in ranked)
            {
                var item = WorkJson(x.work, since);
                item["total"] = new JArray(Enumerable.Range(0, x.work.photos.Count).Select(i => CountLikes(x.work.userId, x.work.level, i, 0)));
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Counted once per player and photo; an own photo or a photo that does not exist is
        /// refused.
        /// </summary>
        public JObject Like(PlayerRecord player, int userId, int level, int index)
        {
            var work = _works.FirstOrDefault(w => w.userId == userId && w.level == level);
            bool allowed = work != null && index >= 0 && index < work.photos.Count && userId != player.id
                && !_likes.Any(l => l.fromUserId == player.id && l.userId == userId && l.level == level && l.photoIndex == index);
            if (allowed)
            {
                _likes.Add(new LikeRecord { fromUserId = player.id, userId = userId, level = level, photoIndex = index, creation = Now() });
            }
            return new JObject { ["status"] = allowed };
        }

        /// <summary>
        /// Likes matching the given filters, as a count result: [] when there are none.
        /// </summary>
        public JArray LikesCount(int userId, int level, int index)
        {
            int count = _likes.Count(l => (userId < 0 || l.userId == userId) && (level < 0 || l.level == level) && (index < 0 || l.photoIndex == index));
            return count == 0 ? new JArray() : new JArray(new JObject { ["count"] = count });
        }

        public JArray LikesHistory(PlayerRecord player, int limit)
        {
            IEnumerable<LikeRecord> likes = _likes.Where(l => l.userId == player.id).OrderByDescending(l => l.creation);
            if (limit > 0)
            {
                likes = likes.Take(limit);
            }
            var result = new JArray();
            foreach (var like in likes)
            {
                var from = FindPlayer(like.fromUserId);
                result.Add(new JObject
                {
                    ["fromUserId"] = like.fromUserId,
                    ["userId"] = like.userId,
                    ["level"] = like.level,
                    ["photoIndex"] = like.photoIndex,
                    ["creation"] = like.creation,
                    ["fromUserInfo"] = new JObject
                    {
                        ["name"] = from != null ? from.name : string.Empty,
                        ["platformId"] = from != null ? from.platformId : string.Empty,
                        ["level"] = from != null ? from.levelId : 0
                    }
                });
            }
            return result;
        }

        /// <summary>
        /// Debug: the player's next battle is of house "room", with these titles and likes.
        /// </summary>
        public JObject SetBattle(PlayerRecord player, RequestArgs args)
        {
            _battlePresets[player.id] = new BattlePreset
            {
                room = args.RequireInt("room"),
                title1 = args.Get("title1") ?? string.Empty,
                title2 = args.Get("title2") ?? string.Empty,
                like1 = args.RequireInt("like1"),
                like2 = args.RequireInt("like2")
            };
            return new JObject();
        }

        /// <summary>
        /// Two designs of the same house by two other players, compared on one photo index; an
        /// empty object when there are none.
        /// </summary>
        public JObject GetBattle(PlayerRecord player)
        {
            BattlePreset preset;
            _battlePresets.TryGetValue(player.id, out preset);

            var candidates = _works.Where(w => w.userId != player.id && (preset == null || w.level == preset.room))
                .GroupBy(w => w.level)
                .Where(g => g.Select(w => w.userId).Distinct().Count() >= 2)
                .ToList();
            if (candidates.Count == 0)
            {
                return new JObject();
            }

            var group = candidates[_random.Next(candidates.Count)].OrderBy(w => _random.Next()).ToList();
            var first = group[0];
            var second = group.First(w => w.userId != first.userId);
            int photoIndex = _random.Next(Math.Min(first.photos.Count, second.photos.Count));

            long stamp = Math.Max(Now(), player.battleStamp + 1);
            player.battleStamp = stamp;
            var battle = new BattleRecord { playerId = player.id, stamp = stamp, houseId = first.level, photoIndex = photoIndex };
            battle.works[0] = first;
            battle.works[1] = second;
            battle.titles[0] = first.title;
            battle.titles[1] = second.title;
            if (preset != null)
            {
                _battlePresets.Remove(player.id);
                battle.titles[0] = preset.title1;
                battle.titles[1] = preset.title2;
                _battleVotes[VoteKey(first, photoIndex)] = preset.like1 - CountLikes(first.userId, first.level, photoIndex, 0);
                _battleVotes[VoteKey(second, photoIndex)] = preset.like2 - CountLikes(second.userId, second.level, photoIndex, 0);
            }
            _battles.Add(battle);

            var items = new JArray();
            for (int i = 0; i < 2; i++)
            {
                var work = battle.works[i];
                var author = FindPlayer(work.userId);
                items.Add(new JObject
                {
                    ["user"] = new JObject { ["_id"] = author.id, ["name"] = author.name, ["platformId"] = author.platformId, ["level"] = author.levelId },
                    ["photo"] = new JObject { ["url"] = work.photos[photoIndex], ["title"] = battle.titles[i], ["preview"] = work.previews[photoIndex] }
                });
            }
            return new JObject { ["houseId"] = battle.houseId, ["photoIndex"] = photoIndex, ["stamp"] = stamp, ["items"] = items };
        }

        /// <summary>
        /// The pick wins when its photo has at least the other's likes (likes plus battle votes)
        /// before the pick; the pick then adds a vote.
        /// </summary>
        public JObject ChooseBattle(PlayerRecord player, RequestArgs args)
        {
            long stamp = args.GetLong("stamp", -1);
            int selected = args.RequireInt("selected");
            var battle = _battles.FirstOrDefault(b => b.playerId == player.id && b.stamp == stamp
                && b.houseId == args.RequireInt("houseId") && b.photoIndex == args.RequireInt("photoIndex"));
            if (battle == null || battle.chosen || selected < 0 || selected > 1)
            {
                throw new BadRequestException("no such battle to choose in");
            }
            battle.chosen = true;

            var chosenWork = battle.works[selected];
            var otherWork = battle.works[1 - selected];
            int chosenScore = Score(chosenWork, battle.photoIndex);
            int otherScore = Score(otherWork, battle.photoIndex);
            bool win = chosenScore >= otherScore;

            string key = VoteKey(chosenWork, battle.photoIndex);
            int votes;
            _battleVotes.TryGetValue(key, out votes);
            _battleVotes[key] = votes + 1;

            return new JObject
            {
                ["win"] = win,
                ["likes"] = new JObject { ["selected"] = chosenScore + 1, ["other"] = otherScore }
            };
        }

        public JObject BillingCallback(PlayerRecord player, RequestArgs args)
        {
            // The store is not reachable from here, so no token is verified and nothing is paid.
            Billing.Add(new BillingRecord
            {
                playerId = player.id,
                purchaseToken = args.Get("purchaseToken"),
                packageName = args.Get("packageName"),
                productId = args.Get("productId"),
                bankId = args.GetInt("bankId", 0),
                verified = false,
                creation = Now()
            });
            return new JObject();
        }

        private int Score(WorkRecord work, int photoIndex)
        {
            int votes;
            _battleVotes.TryGetValue(VoteKey(work, photoIndex), out votes);
            return CountLikes(work.userId, work.level, photoIndex, 0) + votes;
        }

        private static string VoteKey(WorkRecord work, int photoIndex)
        {
            return work.id + "_" + photoIndex;
        }

        private static bool IsLikeOf(LikeRecord like, WorkRecord work)
        {
            return like.userId == work.userId && like.level == work.level;
        }

        private int CountLikes(int userId, int level, int index, long since)
        {
            return _likes.Count(l => l.userId == userId && l.level == level && l.photoIndex == index && l.creation >= since);
        }

        private JObject WorkJson(WorkRecord work, long likesSince)
        {
            var author = FindPlayer(work.userId);
            return new JObject
            {
                ["_id"] = work.id,
                ["userId"] = work.userId,
                ["level"] = work.level,
                ["name"] = author != null ? author.name : string.Empty,
                ["title"] = work.title,
                ["photos"] = new JArray(work.photos),
                ["preview"] = new JArray(work.previews),
                ["likes"] = new JArray(Enumerable.Range(0, work.photos.Count).Select(i => CountLikes(work.userId, work.level, i, likesSince)))
            };
        }
    }
}
