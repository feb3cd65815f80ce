using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerData
{
    #region Nested

    [Serializable]
    public class House
    {
        [Serializable]
        public class Decor
        {
            public int id;
            public float posX;
            public float posZ;
            public int rotY;

            /// <summary>
            /// Reduces the angle to one turn and snaps it down to a multiple of the rotation step.
            /// With step 90, -30 becomes 330 and then 270, and 725 becomes 5 and then 0.
            /// </summary>
            public void NormalizeRotation()
            {
                // A zero step would make the snapping divide by zero.
                int rotMod = SettingsLibrary.Instance.client.decorRotationStep;
                float div = (float) rotY/360;
                // Math.Floor keeps negative angles positive after reduction; rounding 359.6 can
                // give exactly 360.
                rotY = (int)Math.Round((div - Math.Floor(div))*360); //Отбрасываем полные обороты и переводим в градусы
                //Подгоняем угол под шаги вращения
                rotY = rotY/rotMod*rotMod;
            }
        }

        public int id = 1;
        public List<Decor> decorList = new List<Decor>();
    }

    [Serializable]
    public class Currency
    {
        public int soft;
        public int hard;

        /// <summary>
        /// The keys are the library names of currencies 1 (soft) and 2 (hard).
        /// </summary>
        public Dictionary<string, int> ToDict()
        {
            var dict = new Dictionary<string, int>();
            var softLibItem = CurrencyLibrary.Instance.GetItem(CurrencyLibrary.SOFT_STARS_ID);
            var hardLibItem = CurrencyLibrary.Instance.GetItem(CurrencyLibrary.HARD_CRYSTALS_ID);
            dict[softLibItem.name] = soft;
            dict[hardLibItem.name] = hard;
            return dict;
        }
    }
    
    [Serializable]
    public class Lives
    {
        public int count;
        public int lastAutoIncrementTime;
    }

    [Serializable]
    public class Actions
    {
        public int finishStamp;
        public bool finishedWithPurchase;
    }

    [Serializable]
    public struct ClientState
    {
        public bool startWindowForCurrentHouseWasShown; //Показано ли окно старта НОВОГО дома
        public int helpWindowShowCount; //Количество показов окна помощи. При открытии через меню не учитывается.
        public int helpWindowOnTasksShowCount; //Количество показов окна помощи через либу заданий
        public int totalSoftEarned; //Всего заработано софта
        public bool collectedStartDrop; //Собрана ли награда за первую игру при установке
        public bool collectedCompensationDrop; //Объявление компенсации за установку магазинов
        public int lastPlayedLevelId;
        public int lastPlayedLevelOrder;
        public int lastWinLevelOrder;
        public int levelOrder;
        /// <summary>
        /// Compared against DeviceInfo.VersionCode to decide version-based rewards.
        /// </summary>
        public int firstVisitedInVersion; //Версия, с которой игрок зашел в игру первый раз. Для выдачи наград.
        public int lastHouseDialogue; //Номер дома, для которого последний раз был показан диалог
    }
    #endregion

    #region Public fields

    public string name;
    public List<string> passedTutors;
    public ClientState clientState;
    public int totalLevelsPlayed;
    public int levelQTY;
    public string oneSignalId;
    public string levelMatrix;

    public House house = new House();
    public Currency currency = new Currency();
    public Lives lives = new Lives();
    public Actions actions = new Actions();

    #endregion
}
