/*
 * Shows another player's design. Load builds one thumbnail item per photo, auto-selects the first
 * one and shows that item's full photo in the main image once it downloads. Selecting, liking and
 * closing share one interaction lock, and a like request holds it until the server answers, so
 * back and thumbnail taps are ignored meanwhile. Back closes the scene: it detaches every listener
 * attached in Load, destroys the items and raises OnClose.
 */
using System;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using Client;
using _GarmeRel.Scripts.Player;
using _GarmeRel.Scripts.Player.Instadesign;
using _GarmeRel.Scripts.Player.Instadesign.Likes;
using _GarmeRel.Scripts.Server.Requests;
using AssemblyCSharp;

public class DesignScene : MonoBehaviour
{
    [SerializeField] RawImage mainImage;
    [SerializeField] BaseButton backBtn;
    [SerializeField] Text playerName;
    [SerializeField] Text title;
    [SerializeField] BaseButton likeBtn;
    [SerializeField] BaseButton fbBtn;
    [SerializeField] BattlePanel battlePanel;
    [SerializeField] RectTransform itemParent;
    [SerializeField] private GameObject _loadingFX;

    PlayerLikesController _likesController;

    private readonly List<DesignSceneItem> itemList = new List<DesignSceneItem>();

    private DesignSceneItem currentItem;
    public event Action OnClose;
    private UserWork _currentUserWork;
    private bool _isInteractionLocked;
    private PinchZoom _pinchZoomImage;

    /// <summary>
    /// The scene object starts inactive; the likes controller and the pinch zoom component are
    /// cached once here.
    /// </summary>
    private void Start()
    {
        gameObject.SetActive(false);
        _likesController = _GarmeRel.Scripts.Player.Player.Instance.Likes;
        _pinchZoomImage = mainImage.GetComponent<PinchZoom>();
    }

    /// <summary>
    /// Each Load must be followed by a back close before the next Load, because listeners are
    /// attached here and detached only in OnBackButtonClick.
    /// </summary>
    public void Load(UserWork userWork)
    {
        _currentUserWork = userWork;
        UnlockInteraction();
        AttachListeners();

        ShowUI();
        FillItems();

        ValidateCanLike();
    }

    void AttachListeners()
    {
        backBtn.AddListener(OnBackButtonClick);
        likeBtn.AddListener(OnLikeClick);
        fbBtn.AddListener(OnFBButtonClick);
        battlePanel.OnClick += OnBattleButtonClick;

        Main.Instance.globalInputController.AddBackCommandListener(OnBackButtonClick);
    }


    void DetachListeners()
    {
        backBtn.RemoveListener(OnBackButtonClick);
        likeBtn.RemoveListener(OnLikeClick);
        fbBtn.RemoveListener(OnFBButtonClick);
        battlePanel.OnClick -= OnBattleButtonClick;

        Main.Instance.globalInputController.RemoveBackCommandListener(OnBackButtonClick);
    }

    private void OnBattleButtonClick()
    {
    }


    private void OnFBButtonClick()
    {
        WindowsManager.Instance.ShowBoardAlertWindow(BoardAlertWindow.Type.Facebook);
    }


    /// <summary>
    /// Ignored while a like request is pending. Otherwise it locks, and the lock stays set until
    /// the next Load unlocks it.
    /// </summary>
    private void OnBackButtonClick()
    {
        if (_isInteractionLocked)
        {
            return;
        }

        LockInteraction();

        DetachListeners();

        HideUI();

        Clear();

        DispatchClose();
    }


    private void DispatchClose()
    {
        if (null != OnClose)
        {
            OnClose();
        }
    }


    /// <summary>
    /// Each item stops its downloads and destroys its textures before its GameObject is destroyed;
    /// the list is emptied so the next Load starts fresh.
    /// </summary>
    private void Clear()
    {
        _loadingFX.SetActive(false);

        currentItem = null;

        foreach (var item in itemList)
        {
            item.Clear();

            Destroy(item.gameObject);
        }

        itemList.Clear();
    }


    private void ShowUI()
    {
        backBtn.Show();
        fbBtn.Show();
        likeBtn.Show();
        // Shown through BaseButton and then deactivated, so the like button stays off until
        // OnCanLikeDone reports that the current photo can be liked.
        likeBtn.gameObject.SetActive(false);
    }


    private void HideUI()
    {
        backBtn.Hide();
        fbBtn.Hide();
        likeBtn.Hide();
    }


    /// <summary>
    /// Items are created in the order of UserWorkPhotos; the format string has a single
    /// placeholder, so WorkName is shown as is.
    /// </summary>
    private void FillItems()
    {
        List<UserWorkPhoto> userWorkPhotos = _currentUserWork.UserWorkPhotos;

        foreach (var userWorkPhoto in userWorkPhotos)
        {
            DesignSceneItem item = DesignSceneItem.Create(itemParent);
            item.Load(userWorkPhoto);

            item.OnClick += OnPreviewClick;

            itemList.Add(item);
        }

        // Invoking the first button's onClick follows the same path as a tap. DesignSceneItem
        // raises OnClick first, which selects the item here, and only then starts its photo
        // download, so SetMainImage is already subscribed when the texture arrives.
        if (itemList.Count != 0)
        {
            itemList[0].Btn.onClick.Invoke();
        }

        title.text = string.Format("{0}", _currentUserWork.WorkName);
        playerName.text = _currentUserWork.UserName;
    }


    private void OnPreviewClick(DesignSceneItem item)
    {
        if (_isInteractionLocked)
        {
            return;
        }

        if (currentItem == item)
        {
            return; // avoid double click
        }
        
        // Unhooks the old item so that a late download for it cannot replace the main image of the
        // new selection.
        if (currentItem != null)
        {
            currentItem.OnPhotoTextureLoaded -= SetMainImage;
            currentItem.Select(false);
        }

        // The loading effect stays on until SetMainImage receives the new item's texture.
        _loadingFX.SetActive(true);

        currentItem = item;
        currentItem.Select(true);

        currentItem.OnPhotoTextureLoaded += SetMainImage;

        // Counted once per change of selection; re-tapping the selected item returns earlier.
        InstadesignUIController.Instance.viewPictureCount++;

        ValidateCanLike();
    }

    private void ValidateCanLike()
    {
        // A design with no photos leaves currentItem null; the like button then stays hidden.
        if (currentItem == null)
        {
            return;
        }

        _likesController.CheckCanLikeUserPhoto(currentItem.UserWorkPhoto, OnCanLikeDone);
    }


    private void OnCanLikeDone(bool canLike)
    {
        if (canLike)
        {
            ShowLikeButton();
        }
        else
        {
            HideLikeButton();
        }
    }


    private void ShowLikeButton()
    {
        likeBtn.gameObject.SetActive(true);
    }


    private void HideLikeButton()
    {
        likeBtn.gameObject.SetActive(false);
    }


    private void SetMainImage(Texture sprite)
    {
        // Resets the pinch zoom so each new photo starts at the default scale.
        _pinchZoomImage.ResetScale();

        mainImage.texture = sprite;

        _loadingFX.SetActive(false);
    }

    private void OnLikeClick()
    {
        if (_isInteractionLocked)
        {
            return;
        }

        // The lock holds until OnLikeDone, so a second tap cannot send a duplicate like request.
        LockInteraction();

        AudioManager.Instance.PlaySound("UI/like", false, 0.05f);

        _GarmeRel.Scripts.Player.Player.Instance.Likes.LikeUserWork(currentItem.UserWorkPhoto, OnLikeDone);
    }


    /// <summary>
    /// A false status shows the already-liked state. Either way the like check runs again, and the
    /// button is hidden if the photo can no longer be liked.
    /// </summary>
    private void OnLikeDone(RequestInstadesignLikeResponse response)
    {
        UnlockInteraction();

        if (response.status)
        {
            currentItem.ShowSuccessLiked();
            InstadesignUIController.Instance.likesCount++;
        }
        else
        {
            currentItem.ShowAlreadyLiked();
        }

        ValidateCanLike();
    }

    private void LockInteraction()
    {
        _isInteractionLocked = true;
    }

    private void UnlockInteraction()
    {
        _isInteractionLocked = false;
    }

    private void ProcessFeed()
    {
    }

    private void OnLoginSuccess()
    {
        print("OnLoginSuccess");
    }

    private void OnLoginFail()
    {
        print("OnLoginFail");
    }

    private void FeedNoInternet()
    {
        ShowNoInternetAlert();
        OnShareFail();
    }

    private void ShowNoInternetAlert()
    {

    }

    private void OnShareFail()
    {
        print("OnShareFail");
    }

    private void OnShareSuccess()
    {
        print("OnShareSuccess");
    }
}
