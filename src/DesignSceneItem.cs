/*
 * One photo thumbnail. Load downloads the small preview at once; the full photo is downloaded only
 * on the first tap and is cached for later taps. Both downloads run as coroutines on MainBehavior,
 * so they outlive this object unless Clear stops them, and Clear also destroys the textures.
 * OnClick is raised before OnPhotoTextureLoaded hands over the full photo, so a listener can
 * subscribe in time.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Client;
using AssemblyCSharp;

public class DesignSceneItem : MonoBehaviour
{
    [SerializeField] Image selectedBg;
    [SerializeField] RawImage preview;
    [SerializeField] Text likeCount;
    [SerializeField] Button btn;
    [SerializeField] Animator itemAnimation;
    [SerializeField] Animator likeAnimation;

    private Coroutine _previewLoadCoroutine;
    private Coroutine _photoLoadCoroutine;
    private Texture2D _previewTexture;
    private Texture2D _photoTexture;

    /// <summary>
    /// Instantiates the DesignSceneItem prefab from Resources; SetParent with false keeps the
    /// prefab's local layout inside the parent.
    /// </summary>
    public static DesignSceneItem Create(Transform parent)
    {
        var obj = (GameObject)Instantiate(Resources.Load("DesignSceneItem"));
        var component = obj.GetComponent<DesignSceneItem>();
        component.transform.SetParent(parent, false);
        return component;
    }

    public event Action<DesignSceneItem> OnClick;
    public event Action<Texture> OnPhotoTextureLoaded;
    public Button Btn { get { return btn; } }
    public UserWorkPhoto UserWorkPhoto { get; private set; }

    public void ShowSuccessLiked()
    {
        likeAnimation.SetTrigger("Like");
        // Shows the photo's current Likes value again after the trigger.
        likeCount.text = UserWorkPhoto.Likes.ToString();
    }


    public void ShowAlreadyLiked()
    {
    }


    public void Load(UserWorkPhoto userWorkPhoto)
    {
        UserWorkPhoto = userWorkPhoto;

        selectedBg.enabled = false;

        likeCount.text = UserWorkPhoto.Likes.ToString();

        _previewLoadCoroutine = MainBehavior.Instance.StartCoroutine(LoadPreview());

        btn.onClick.AddListener(OnButtonClick);
    }


    private void OnButtonClick()
    {
        if (null != OnClick)
        {
            OnClick(this);
        }

        // While a download is in progress, a repeated tap starts nothing. Once the texture exists,
        // it is dispatched right away without downloading again.
        if (_photoTexture == null)
        {
            if (null == _photoLoadCoroutine)
            {
                _photoLoadCoroutine = MainBehavior.Instance.StartCoroutine(LoadPhoto());
            }
        }
        else
        {
            DispatchPhotoTextureLoaded();
        }
    }


    public void Clear()
    {
        if (_previewTexture != null)
        {
            Destroy(_previewTexture);
        }

        if (_photoTexture != null)
        {
            Destroy(_photoTexture);
        }

        preview.texture = null;

        if (null != _previewLoadCoroutine)
        {
            MainBehavior.Instance.StopCoroutine(_previewLoadCoroutine);
        }

        if (null != _photoLoadCoroutine)
        {
            MainBehavior.Instance.StopCoroutine(_photoLoadCoroutine);
        }

        _previewLoadCoroutine = null;
        _photoLoadCoroutine = null;
    }


    public void Select(bool value)
    {
        selectedBg.enabled = value;

        if (value)
        {
            itemAnimation.SetTrigger("Click");
        }
    }


    private IEnumerator LoadPreview()
    {
        // URLs are Main.staticUrl followed by the photo's relative path.
        var www = new WWW(Main.staticUrl + UserWorkPhoto.Preview);

        yield return www;

        _previewTexture = www.texture;

        preview.texture = _previewTexture;
    }


    private IEnumerator LoadPhoto()
    {
        var www = new WWW(Main.staticUrl + UserWorkPhoto.Photo);

        yield return www;

        _photoTexture = www.texture;

        DispatchPhotoTextureLoaded();
    }


    private void DispatchPhotoTextureLoaded()
    {
        if (OnPhotoTextureLoaded != null)
        {
            OnPhotoTextureLoaded(_photoTexture);
        }
    }
}
