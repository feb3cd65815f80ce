/*
 * Shows the player's like history as a table. Load localizes the labels, hooks the callback from
 * its first option to the close event and fills one row per entry of the controller's sorted
 * history.
 */
using System;
using System.Collections.Generic;
using System.Text;
using _GarmeRel.Scripts.Player;
using _GarmeRel.Scripts.Player.Instadesign;
using _GarmeRel.Scripts.Player.Instadesign.Likes;
using Client;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class LikesWindow : BaseWindow
{
    [Serializable]
    public class TableHeader
    {
        public Text whoTF;
        public Text designNameTF;
        public Text whenTF;
    }
    
    private const int MAX_NAME_LENGTH_CHARACTERS = 20;
    
    [SerializeField] Text _title;
    [SerializeField] Text _footer;
    [SerializeField] BaseButton _closeBtn;
    [SerializeField] Text _likesCountTF;
    [SerializeField] GameObject _itemPrefab;
    [SerializeField] RectTransform _itemContainer;
    [SerializeField] TableHeader _tableHeader;
    
    Action _callback;
    private PlayerLikesController _likesController;
    private PlayerInstadesignController _instadesignController;

    void Awake()
    {
        _likesController = Player.Instance.Likes;
        _instadesignController = Player.Instance.Instadesign;
    }

    public override void Load(params object[] options)
    {
        base.Load();
        
        _callback = (Action)options[0];
        if (null != _callback)
        {
            // Registered on the base OnCloseDone event rather than called here, so it runs when
            // the window finishes closing.
            OnCloseDone += _callback;
        }

        LoadContent();
        
        _closeBtn.AddListener(() => {
            Close();
        });

        _title.text = Localization.Instance.locale.UI.design.likes.title;
        _footer.text = Localization.Instance.locale.UI.design.likes.total;
        _tableHeader.whoTF.text = Localization.Instance.locale.UI.design.likes.playerName;
        _tableHeader.designNameTF.text = Localization.Instance.locale.UI.design.likes.designName;
        _tableHeader.whenTF.text = Localization.Instance.locale.UI.design.likes.time;
    }

    private void LoadContent()
    {
        _likesCountTF.text = _likesController.GetTotalLikesCount().ToString();
        List<PlayerLikeItemData> dataList = _likesController.PlayerSortedLikesHistory;
        // Opening this window is what marks the likes as seen in the controller.
        _likesController.MarkLikesSeen();

        for (int i = 0; i < dataList.Count; i++)
        {
            PlayerLikeItemData data = dataList[i];
            // Each row is instantiated from the prefab and parented with worldPositionStays false,
            // so it takes the container's layout.
            LikesWindowItem item = Instantiate(_itemPrefab).GetComponent<LikesWindowItem>();
            item.Load(
                GetFormattedName(data.UserName),
                _instadesignController.GetHouseName(data.HouseIndex),
                TimeFormatUtil.GetDateString((int)(data.LikeStamp / 1000)));
            item.transform.SetParent(_itemContainer, false);

            // Rows 0, 2, 4 and so on get a transparent background; the others keep the prefab's
            // color, which gives alternating stripes.
            if (i % 2 == 0)
            {
                item.SetEvenBackgroundColor();
            }
        }
    }

    private string GetFormattedName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return string.Empty;
        }

        // Example: a 25-character name is cut to its first 20 characters and gets "...", 23
        // characters in all; a name of exactly 20 is kept as is.
        if (name.Length > MAX_NAME_LENGTH_CHARACTERS)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(name);
            sb.Length = MAX_NAME_LENGTH_CHARACTERS;
            sb.Append("...");
            return sb.ToString();
        }

        return name;
    }
}
