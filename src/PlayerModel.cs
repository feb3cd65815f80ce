/*
 * Keeps the player's game state for the session. The constructor loads a PlayerData snapshot from
 * PlayerPrefs JSON, and the methods change currency, placed decor, level progress and client flags
 * inside it. Most mutators end with LocalSave, which writes the whole snapshot back under the same
 * key, and several also push data to the server through ServerSyncHelper. Events report soft,
 * hard, name, decor and house changes to listeners, passing real balances. Server data arrives
 * separately in syncData, and UpdateFromSyncData copies only its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garmerel.Native.Crossplatform;
using UnityEngine;
using _GarmeRel.Scripts.Player;
using _GarmeRel.Scripts.Server.Requests;
using _GarmeRel.Scripts.Tools;

/// <summary>
/// Игровые данные. Хранятся локально (For current session) отражают текущее состояние в игре.
/// В синхронизированном состоянии данные игрока с сервером приходят в объекте syncData.
/// </summary>
public class PlayerModel
{
    #region Public fields

    /// <summary>
    /// Shared by LoadFromPlayerPrefs and LocalSave; changing it leaves earlier saves unread.
    /// </summary>
    public const string PREFS_KEY = "UserData";
    public PlayerData currentData = new PlayerData(); //Все игровые данные
    public SyncResponse syncData; //Данные полученные с сервера при последней синхронизации

    public int id;
    public int lastWinLevelId;
    public int levelBoughtBoostCount;
    public int levelBoostHardCount;
    public bool hasInternetConnectionCheckedOnLoad;
    
    public bool helpWindowShownInSession; //Игнорировать показ окна помощи. Для показа при отсутствии берем из настроек.
    public bool needShowLastLevelWin;
    public bool needShowBattleWin;

    #endregion

    #region Events

    public event Action<int> onChangeSoft;
    public event Action<int> onChangeHard;
    public event Action<string> onChangeName;
    public event Action OnDecorPurchased;
    public event Action OnDecorSold;
    
    public event Action OnHouseComplete;
    #endregion

    #region Public properties

    public string Name
    {
        get { return currentData.name; }
    }

    public int Soft
    {
        get { return currentData.currency.soft; }
    }

    public int Hard
    {
        get { return currentData.currency.hard; }
    }

    /// <summary>
    /// -1 means no fake value is set; SellHouseDecorItem stores the balance from before the refund
    /// here.
    /// </summary>
    public int FakeSoftCount { get; private set; }

    public int FakeHardCount { get; private set; }

    #endregion

    #region Basic

    public PlayerModel()
    {
        currentData = LoadFromPlayerPrefs();

        FakeSoftCount = -1;
        FakeHardCount = -1;
    }

    public void CorrectLoadedSave()
    {
        TryCorrectUserDecor();
    }

    //Проверяем, существует ли вещь в либе. (Была ли удалена после обновления?)
    private void TryCorrectUserDecor()
    {
        var decorList = currentData.house.decorList;
        // Walks backwards so that removing the current entry does not shift entries still to be
        // visited.
        for (int i = decorList.Count - 1; i >= 0; i--)
        {
            int id = decorList[i].id;
            var decorLibItem = DecorLibrary.Instance.GetItem(id);
            // Removals are not saved here; the cleaned list reaches PlayerPrefs with the next
            // LocalSave.
            if (decorLibItem == null)
            {
                decorList.Remove(decorList[i]);
                UnityEngine.Debug.LogError(this + " : CheckUserDecor -> Decor ID: " + id +
                                  " is missed. Removed from player save.");
            }
        }
    }

    //В ответе от сервера приходят данные об игроке и его сейв, от которого мы должны отказаться,
    //Оставляя лишь те поля, которые приходят из сейва.
    public void UpdateFromSyncData()
    {
        if (syncData == null)
            return;

        id = syncData._id;
        // The local name wins: a differing server name triggers a push of the local one rather
        // than being copied in.
        if (!string.IsNullOrEmpty(currentData.name) && currentData.name != syncData.name)
        {
            ServerSyncHelper.NameSync();
        }
    }
    #endregion

    #region Main

    public void OnGameLoaded()
    {
        if (string.IsNullOrEmpty(currentData.name))
        {
            // Example: id 42 gives the default name followed by 000042; if UpdateFromSyncData has
            // not set id yet, it is 0 and the suffix is 000000. SaveName also saves and syncs.
            SaveName(Localization.Instance.locale.client.defaultName + " " + id.ToString().PadLeft(6,'0'));
        }
        
        if (!currentData.clientState.collectedStartDrop)
        {
            // ApplyStartDrops sets collectedStartDrop, so start drops are granted once per save.
            ApplyStartDrops();
        }
    }
    #endregion

    #region House
    
    //! \deprecated
    public int GetDecorCategoryCount(int decorCategory)
    {
        int res = 0;
        foreach (var item in currentData.house.decorList)
        {
            var decorLibItem = DecorLibrary.Instance.GetItem(item.id);
            // Assumes each saved id exists in DecorLibrary, as CorrectLoadedSave ensures when run
            // after loading.
            if (decorLibItem.category == decorCategory)
                res++;
        }

        return res;
    }

    //! \deprecated
    public int GetDecorIdCount(int decorId)
    {
        int res = 0;
        foreach (var item in currentData.house.decorList)
        {
            if (item.id == decorId)
                res++;
        }

        return res;
    }
    #endregion
    
    #region Public methods

    /// <summary>
    /// ClientState is a struct, so this returns a copy; changing it does not touch the save.
    /// </summary>
    public PlayerData.ClientState GetClientState()
    {
        return currentData.clientState;
    }

    /// <summary>
    /// Returns the live House object, so edits to it change currentData directly.
    /// </summary>
    public PlayerData.House GetHouse()
    {
        return currentData.house;
    }
    
    public bool HasSoft(int value)
    {
        return currentData.currency.soft - value >= 0;
    }
    
    /// <summary>
    /// Listeners receive the real balance, not the fake one; the fake value is only read through
    /// FakeSoftCount.
    /// </summary>
    public void SetFakeSoftCount(int value)
    {
        FakeSoftCount = value;
        if (onChangeSoft != null)
            onChangeSoft(currentData.currency.soft);
    }
    
    public void ClearFakeSoftCount()
    {
        FakeSoftCount = -1;
        if (onChangeSoft != null)
            onChangeSoft(currentData.currency.soft);
    }

    public void ClearFakeHardCount()
    {
        FakeHardCount = -1;
        if (onChangeHard != null)
            onChangeHard(currentData.currency.hard);
    }


    public void SetFakeHardCount(int value)
    {
        FakeHardCount = value;
        if (onChangeHard != null)
            onChangeHard(currentData.currency.hard);
    }

    public void ChangeSoftForDebug(int value, bool relative)
    {
        // Relative adds to the balance; otherwise value replaces it. The result is floored at 0,
        // e.g. soft 100 with value -150 relative gives 0. No server sync follows.
        int value_ = Mathf.Clamp((relative ? currentData.currency.soft : 0) + value, 0, int.MaxValue);
        // An unchanged result skips the save and the event.
        if (value_ == currentData.currency.soft)
            return;

        currentData.currency.soft = value_;
        LocalSave();

        if (onChangeSoft != null)
            onChangeSoft(currentData.currency.soft);
    }

    public void ChangeHardForDebug(int value, bool relative)
    {
        int value_ = Mathf.Clamp((relative ? currentData.currency.hard : 0) + value, 0, int.MaxValue);
        if (value_ == currentData.currency.hard)
            return;

        currentData.currency.hard = value_;
        LocalSave();

        if (onChangeHard != null)
            onChangeHard(currentData.currency.hard);
    }

    /// <summary>
    /// Raises no event and neither saves nor syncs, so callers do those; the balance is not checked
    /// and can go below zero. Positive amounts are logged and, when saveAsEarned is set, added to
    /// totalSoftEarned, which feeds GetLevelTier and ApplyCompensationDrops.
    /// </summary>
    private void ChangeSoft(int value, bool saveAsEarned = true)
    {
        currentData.currency.soft += value;
        if (value > 0)
        {
            ExternalLoggerManager.Instance.LogCurrencyAcquired(CurrencyLibrary.Instance.GetItem(CurrencyLibrary.SOFT_STARS_ID),
                value, saveAsEarned);

            if (saveAsEarned)
                currentData.clientState.totalSoftEarned += value;
        }
    }

    public void OnHouseStarted()
    {
        currentData.clientState.startWindowForCurrentHouseWasShown = true;
        LocalSave();
    }

    public void OnHouseCompleted()
    {
        // Logged with the id of the house just finished, before it is incremented.
        ExternalLoggerManager.Instance.LogHouseEnd(currentData.house.id);

        currentData.house.id++;
        currentData.house.decorList.Clear();

        currentData.clientState.startWindowForCurrentHouseWasShown = false;
        currentData.totalLevelsPlayed = 0;

        // Listeners run after the reset and before LocalSave, so state they change is included in
        // the save.
        if (OnHouseComplete != null)
            OnHouseComplete();
        
        LocalSave();
    }

    public bool HasHard(int value)
    {
        return currentData.currency.hard - value >= 0;
    }

    public void DecrementHard(int value)
    {
        // ChangeHard's success result is not passed on.
        ChangeHard(-value);
    }

    public bool ChangeHard(int value, bool saveAsEarned = true)
    {
        // Refuses without any side effect when the balance would drop below zero, e.g. hard 5 with
        // -6 returns false, while -5 leaves 0.
        if (currentData.currency.hard + value < 0)
            return false;

        // Unlike ChangeSoft, each accepted change notifies listeners, saves and syncs with the
        // server itself.
        currentData.currency.hard += value;

        if (onChangeHard != null)
            onChangeHard(currentData.currency.hard);

        LocalSave();
        ServerSyncHelper.CoreSync();

        if (value > 0)
        {
            ExternalLoggerManager.Instance.LogCurrencyAcquired(CurrencyLibrary.Instance.GetItem(CurrencyLibrary.HARD_CRYSTALS_ID),
                value, saveAsEarned);
        }

        return true;
    }

    public int GetSoftNetWorth() //! \deprecated
    {
        int netWorth = currentData.currency.soft;
        netWorth += GetDecorsWorthValue();
        return netWorth;
    }

    public int GetDecorsWorthValue()
    {
        int res = 0;
        foreach (PlayerData.House.Decor decor in currentData.house.decorList)
        {
            var item = DecorLibrary.Instance.GetItem(decor.id);
            // Sums the full soft price of each placed decor item; ids are expected to exist in
            // DecorLibrary.
            res += item.GetSoftPrice();
        }
        return res;
    }

    public int GetRawSoftCount()
    {
        return currentData.currency.soft;
    }

    public void SaveName(string name)
    {
        currentData.name = name;
        if (onChangeName != null)
            onChangeName(currentData.name);

        LocalSave();
        ServerSyncHelper.NameSync();
    }

    public void SaveTutor(string tutorName)
    {
        // passedTutors has no initializer, so it can be null after loading; names are not
        // deduplicated, and repeats raise the completed count.
        if (currentData.passedTutors == null)
            currentData.passedTutors = new List<string>();
        currentData.passedTutors.Add(tutorName);
        LocalSave();
    }

    public int GetCompletedTutorCount()
    {
        if (currentData.passedTutors == null)
            currentData.passedTutors = new List<string>();
        return currentData.passedTutors.Count;
    }

    public PlayerData.House.Decor PurchaseNewHouseDecorItem(DecorLibItem libItem, float posX, float posZ, int rotY)
    {
        // The rotation is normalized to the configured step inside AddNewHouseDecorItem.
        PlayerData.House.Decor decor = AddNewHouseDecorItem(libItem.id, posX, posZ, rotY);
        // The price is not checked against the balance here, so soft goes negative if the price
        // exceeds it. ChangeSoft raises no event, hence the explicit onChangeSoft below.
        ChangeSoft(-libItem.GetSoftPrice(), true);
        LocalSave();
        ServerSyncHelper.CoreSync();

        if (OnDecorPurchased != null)
            OnDecorPurchased();

        if (onChangeSoft != null)
            onChangeSoft(currentData.currency.soft);
        
        ExternalLoggerManager.Instance.LogDecorPurchased(libItem);

        return decor;
    }
    
    public void SellHouseDecorItem(PlayerData.House.Decor targetDecorItem, DecorLibItem libItem)
    {
        // The fake count stays set afterwards until ClearFakeSoftCount resets it.
        FakeSoftCount = Soft; //Фейковый нужен для анимации счетчика
        RemoveHouseDecorItem(targetDecorItem);
        // The refund equals the full soft price and counts as earned, so selling also raises
        // totalSoftEarned and can change GetLevelTier.
        ChangeSoft(libItem.GetSoftPrice(), true);
        LocalSave();
        ServerSyncHelper.CoreSync();

        if (OnDecorSold != null)
            OnDecorSold();

        if (onChangeSoft != null)
            onChangeSoft(currentData.currency.soft);
    }

    private PlayerData.House.Decor AddNewHouseDecorItem(int decorID, float posX, float posZ, int rotY)
    {
        var decor = new PlayerData.House.Decor()
        {
            id = decorID,
            posX = posX,
            posZ = posZ,
            rotY = rotY
        };
        // With a step of 90, rotY 450 becomes 90, and -30 becomes 330 and then 270 after rounding
        // down to the step.
        decor.NormalizeRotation();
        currentData.house.decorList.Add(decor);
        return decor;
    }

    public bool DecorLikeConditionMet(DecorLibItem libItem)
    {
        // A like requirement of 0 means the item has no like condition.
        if (libItem.condition.like == 0)
        {
            return true;
        }

        // Example: a condition of 5 is met once the likes history holds at least 5 entries.
        return Player.Instance.Likes.PlayerLikesHistory.Count >= libItem.condition.like;
    }

    public bool DecorHouseConditionMet(DecorLibItem libItem)
    {
        if (libItem.condition.house == 0)
        {
            return true;
        }

        return currentData.house.id >= libItem.condition.house;
    }

    private void RemoveHouseDecorItem(PlayerData.House.Decor targetDecorItem)
    {
        currentData.house.decorList.Remove(targetDecorItem);
    }

    /// <summary>
    /// Changes the item in place and saves locally, with no server sync.
    /// </summary>
    public void ChangeHouseDecorItem(PlayerData.House.Decor targetDecorItem, float posX, float posZ, int rotY)
    {
        targetDecorItem.posX = posX;
        targetDecorItem.posZ = posZ;
        targetDecorItem.rotY = rotY;
        targetDecorItem.NormalizeRotation();
        LocalSave();
    }

    /// <summary>
    /// Определяет следующий доступный для игры уровень
    /// </summary>
    public int GetLevelIdToPlay()
    {
        int count = LevelLibrary.Instance.itemsDict.Count;
        int currentLevelOrder = currentData.clientState.levelOrder;

        LevelLibItem levelIterator = null;
        // Orders are treated as 1..count; once levelOrder reaches count, nothing is left and -1 is
        // returned.
        if (currentLevelOrder >= count)
            return -1;

        // Scans upward from the next order, skipping orders with no level. Example: count 10 and
        // levelOrder 3 with order 4 missing returns the id at order 5; levelOrder 9 with order 10
        // missing tries order 11 and throws.
        do
        {
            currentLevelOrder++;
            levelIterator = LevelLibrary.Instance.GetItemByOrder(currentLevelOrder);

            if (currentLevelOrder > count)
                throw new Exception("Не удалось найти ни одного уровня для игры");

        } while (levelIterator == null);

        return levelIterator.id;
    }

    public int GetLevelTier()
    {
        int tier = 1;
        int softCountLeft = currentData.clientState.totalSoftEarned;
        // Each house whose stars fit in the remaining earned soft adds one tier, in the order
        // itemsDict enumerates. Example: with stars 100 then 200, earned 250 gives tier 2, 300
        // gives 3, and 50 gives 1, which is raised to 2 below.
        foreach (var kv in HouseLibrary.Instance.itemsDict)
        {
            var item = (HouseLibItem) kv.Value;

            if (softCountLeft < item.stars)
                break;

            tier++;
            softCountLeft -= item.stars;
        }
        
        if (tier < 2)
            tier = 2;
        
        return tier;
    }

    /// <summary>
    /// Сохраняет прохождение уровня и начисляет награду.
    /// </summary>
    public void SaveCompletedLevel(LevelLibItem level, int bonusReward = 0)
    {
        // Overwrites levelOrder even with a lower order, which moves GetLevelIdToPlay back to the
        // level after it.
        currentData.clientState.levelOrder = level.order;
        needShowLastLevelWin = true;
        int rewardCount = SettingsLibrary.Instance.client.levelRewardSettings.softCount + bonusReward;

        // The reward is the configured soft count plus bonusReward; no onChangeSoft event is
        // raised here.
        ChangeSoft(rewardCount, true);
        LocalSave();
        ServerSyncHelper.CoreSync();
    }

    public void OnHelpWindowShow()
    {
        helpWindowShownInSession = true;
        currentData.clientState.helpWindowShowCount++;

        LocalSave();
    }

    public void OnHelpWindowOnTasksShow()
    {
        currentData.clientState.helpWindowOnTasksShowCount++;

        LocalSave();
    }

    public void ApplyDrops(Drops drops, bool saveAsEarned = true)
    {
        int softCount = 0, hardCount = 0;
        // Without currency nothing changes, but the snapshot is still saved.
        if (drops.currency != null)
        {
            softCount = drops.currency.soft;
            hardCount = drops.currency.hard;
            ChangeSoft(softCount, saveAsEarned);
            // ChangeHard rejects a change that would make hard negative, and its result is ignored
            // here; it also saves, syncs and notifies on its own.
            ChangeHard(hardCount, saveAsEarned);
        }
        
        // Soft listeners are told only for positive amounts, since ChangeSoft does not notify.
        if (softCount > 0 && onChangeSoft != null)
            onChangeSoft(currentData.currency.soft);

        if (hardCount > 0 && onChangeHard != null)
            onChangeHard(currentData.currency.hard);

        LocalSave();
    }
    #endregion
    #region Drops
    
    public void ApplyStartDrops()
    {
        DropData[] dropData = SettingsLibrary.Instance.client.dropOnStart;
        Drops startDrops = new Drops(dropData);

        // Set before applying, so the LocalSave inside ApplyDrops persists the flag together with
        // the drops. Passing saveAsEarned false keeps start soft out of totalSoftEarned.
        currentData.clientState.collectedStartDrop = true;

        ApplyDrops(startDrops, false);
    }
    
    /// <summary>
    /// Выдает игроку софту за дом, как будто он прошёл его полностью.
    /// Компенсация за установку и обновление магазинов.
    /// </summary>
    public Drops ApplyCompensationDrops()
    {
        var item = HouseLibrary.Instance.GetItem(1);
        // Tops earned soft up to the first house's stars. Example: stars 500 and earned 120 drop
        // 380 soft, which also counts as earned; earned of 500 or more returns null and leaves the
        // flag unset.
        var count = item.stars - currentData.clientState.totalSoftEarned;

        if (count > 0)
        {
            var drops = Drops.CreateSoftDrop(count);
            currentData.clientState.collectedCompensationDrop = true;
            ApplyDrops(drops);
            return drops;
        }

        return null;
    }
    #endregion

    #region Private methods

    public static PlayerData LoadFromPlayerPrefs()
    {
        var json = PlayerPrefs.GetString(PREFS_KEY, String.Empty);

        PlayerData data = _GarmeRel.Scripts.Tools.JsonUtility.FromJson<PlayerData>(json);
        // When deserialization gives null, a fresh PlayerData is made and stamped with the current
        // version code.
        if (data != null)
            return data;

        data = new PlayerData();
        data.clientState.firstVisitedInVersion = DeviceInfo.VersionCode;
        UnityEngine.Debug.Log("New PlayerData created, firstVisitedInVersion: " + data.clientState.firstVisitedInVersion);

        return data;
    }

    public void LocalSave()
    {
        // Serializes the whole snapshot each time, and PlayerPrefs.Save flushes it to storage at
        // once.
        var json = UnityEngine.JsonUtility.ToJson(currentData);
        PlayerPrefs.SetString(PREFS_KEY, json);
        PlayerPrefs.Save();
    }

    #endregion

    public void SaveDialogueForCurrentHouse()
    {
        // Not saved here; it persists with the next LocalSave.
        currentData.clientState.lastHouseDialogue = currentData.house.id;
    }

    public bool NeedShowDialogueForCurrentHouse
    {
        // True until the dialogue is recorded for the current house; OnHouseCompleted increments
        // the house id, which makes it true again.
        get { return currentData.clientState.lastHouseDialogue != currentData.house.id; }
    }

    /// <summary>
    /// These setters write into the stored clientState directly, unlike GetClientState's copy, and
    /// do not save.
    /// </summary>
    public int LastPlayedLevelId
    {
        get { return currentData.clientState.lastPlayedLevelId; } 
        set { currentData.clientState.lastPlayedLevelId = value; }
    }

    public int LastPlayedLevelOrder
    {
        get { return currentData.clientState.lastPlayedLevelOrder; }
        set { currentData.clientState.lastPlayedLevelOrder = value; }
    }

    public int LastWinLevelOrder
    {
        get { return currentData.clientState.lastWinLevelOrder; }
        set { currentData.clientState.lastWinLevelOrder = value; }    
    }
    
    public bool HasEnoughLives
    {
        get
        {
            return Player.Instance.Lives.GetCount() > 0;
        }
    }

    public int LivesCountToFull
    {
        get
        {
            return Player.Instance.Lives.CountToFull();
        }
    }

    public void RestoreLives()
    {
        Player.Instance.Lives.RestoreFully();
    }

    public void ChangeLives(int delta = 1)
    {
        Player.Instance.Lives.ChangeCount(delta);
        // Saves after the change, whereas RestoreLives does not save.
        LocalSave();
    }

    //Отладчик: Устанавливает дом и очищает декорации
    public void SetHouse(int id)
    {
        // Accepts ids from 1 to the number of houses, e.g. 1 to 3 with three houses. Unlike
        // OnHouseCompleted, it keeps totalLevelsPlayed, logs nothing and raises no event.
        if (id <= 0 || id > HouseLibrary.Instance.itemsDict.Count)
        {
            Debug.LogError("Некорректный id: " + id);
            return;
        }

        currentData.house.id = id;
        currentData.house.decorList.Clear();
        currentData.clientState.startWindowForCurrentHouseWasShown = false;
        LocalSave();
    }
}
