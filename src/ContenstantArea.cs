/*
 * Fills one side of a battle view with a contestant's name, design title, avatar and design
 * picture, and passes like-button presses on through OnLikeClicked. Load resets and refills the
 * view, starting image downloads as coroutines on MainBehavior.Instance. Their handles are kept so
 * a later Load or Clear can stop downloads still running. Clear releases downloaded textures, and
 * HideButton detaches the like handler.
 */
using _GarmeRel.Scripts.Player;
using _GarmeRel.Scripts.Player.Instadesign;
using _GarmeRel.Scripts.Player.Instadesign.Battles;
using DG.Tweening;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class ContenstantArea
{
    /// <summary>
    /// Longer names are cut to 13 characters plus "...", so the shown name is exactly 16
    /// characters. Titles are cut to 16 with no ellipsis.
    /// </summary>
    private const int MAX_NAME_LENGTH_CHARACTERS = 16;
    private const int ADDITIONAL_CHARACTERS_COUNT = 3;

    [SerializeField]
    private Text userName;
    [SerializeField]
    private Text designName;
    [SerializeField]
    private Image userPortrait;
    [SerializeField]
    private Image designImage;
    [SerializeField]
    private BaseButton likeButton;

    [SerializeField]
    private GameObject _loadingFX;

    private Coroutine _avatarLoadCoroutine;
    private Coroutine _battleImageLoadCoroutine;

    public BattleUserData BattleUserData { get; private set; }

    public event Action<BattleUserData> OnLikeClicked;

    public void Load(BattleUserData battleUserData)
    {
        // Stops downloads left over from the previous contestant first, so a late image cannot
        // land on this contestant's view.
        TryClearAvatarCoroutine();
        TryClearBattleImageCoroutine();

        BattleUserData = battleUserData;

        userName.text = GetFormattedName(battleUserData.Name);
        // With no title, the previous text stays in place.
        if (!string.IsNullOrEmpty(battleUserData.PhotoTitle))
        {
            designName.text = ClampString(battleUserData.PhotoTitle, MAX_NAME_LENGTH_CHARACTERS);
        }

        if (!string.IsNullOrEmpty(battleUserData.AvatarUrl))
        {
            _avatarLoadCoroutine = MainBehavior.Instance.StartCoroutine(LoadImage(userPortrait, battleUserData.AvatarUrl));
        }
        likeButton.Show();
        LoadBattlePhoto();
        // Removed first: a battle that ended without a pick (no HideButton) left it registered.
        likeButton.RemoveListener(OnButtonClick);
        likeButton.AddListener(OnButtonClick);
    }

    private void TryClearAvatarCoroutine()
    {
        if (_avatarLoadCoroutine != null)
        {
            MainBehavior.Instance.StopCoroutine(_avatarLoadCoroutine);
            _avatarLoadCoroutine = null;
        }
    }

    private void TryClearBattleImageCoroutine()
    {
        if (_battleImageLoadCoroutine != null)
        {
            MainBehavior.Instance.StopCoroutine(_battleImageLoadCoroutine);
            _battleImageLoadCoroutine = null;
        }
    }

    /// <summary>
    /// Passes the stored data so one listener can tell which contestant was picked.
    /// </summary>
    private void OnButtonClick()
    {
        if (OnLikeClicked != null)
        {
            OnLikeClicked(BattleUserData);
        }
    }

    public void LoadBattlePhoto()
    {
        // A sprite already held for this battle index shows at once. The download below runs
        // either way and replaces it when done.
        Sprite sprite = Player.Instance.Battles.GetSprite(BattleUserData.index);
        designImage.sprite = sprite;
        _loadingFX.SetActive(true);

        // Without a held sprite, a random palette colour tints the empty image until the download
        // arrives.
        if (sprite == null)
        {
            designImage.color = ColorConst.INSTADESIGN_COLORS.GetRandomElement();
        }
        else
        {
            designImage.color = Color.white;
        }
        _battleImageLoadCoroutine = MainBehavior.Instance.StartCoroutine(LoadImage(designImage, BattleUserData.PhotoUrl));
    }

    IEnumerator LoadImage(Image targetImg, string url)
    {
        yield return new WaitForEndOfFrame();

        if (!url.Contains("file://"))
        {
            url = Main.staticUrl + url;
        }
        WWW WWW = new WWW(url);
        yield return WWW;
        Texture2D texture2D = WWW.texture;
        Sprite spriteToUse = null;

        if (texture2D != null)
        {
            spriteToUse = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero);
            targetImg.color = Color.white;
        }
        else
        {
            spriteToUse = new Sprite();
        }

        targetImg.sprite = spriteToUse;
        _loadingFX.SetActive(false);
        WWW.Dispose();
    }

    public void HideButton()
    {
        likeButton.Hide();
        likeButton.RemoveListener(OnButtonClick);
    }

    /// <summary>
    /// Needs Load to have run, since it reads BattleUserData. The portrait texture is destroyed
    /// only when an avatar URL was set, because only then did LoadImage put a downloaded sprite
    /// there.
    /// </summary>
    public void Clear()
    {
        TryClearAvatarCoroutine();
        TryClearBattleImageCoroutine();

        if (designImage.sprite != null)
        {
            UnityEngine.Object.Destroy(designImage.sprite.texture);
            designImage.sprite = null;
        }
        if (userPortrait.sprite != null)
        {
            if (!string.IsNullOrEmpty(BattleUserData.AvatarUrl))
            {
                UnityEngine.Object.Destroy(userPortrait.sprite.texture);
                userPortrait.sprite = null;
            }
        }
    }

    private string ClampString(string str, int maxLength)
    {
        return str.Substring(0, Math.Min(str.Length, maxLength));
    }

    private string GetFormattedName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return string.Empty;
        }

        // Example: a 20-character name is appended whole, the length is cut to 13, and "..."
        // brings it back to 16.
        if (name.Length > MAX_NAME_LENGTH_CHARACTERS)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(name);
            builder.Length = MAX_NAME_LENGTH_CHARACTERS - ADDITIONAL_CHARACTERS_COUNT;
            builder.Append("...");
            return builder.ToString();
        }
        return name;
    }
}
