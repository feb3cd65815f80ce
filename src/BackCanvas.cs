/*
 * Darkens the level background over the course of the level. At each turn end, the night image's
 * alpha rises by 1 / (totalTurnsCount - 1) in a 3-second tween; for 5 turns that is 0.25 per turn,
 * fully opaque after the fourth turn end. Turn ends that arrive during a tween are counted in
 * _tweensToDo and played one after another.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BackCanvas : MonoBehaviour
{
    private const float TWEEN_DURATION_SECONDS = 3.0f;

    [SerializeField]
    private Image _dayImage;
    [SerializeField]
    private Image _nightImage;

    private float _alphaDeltaPerTurn;
    private float _nightAlpha;

    private Tween _currentTween;
    private int _tweensToDo;

    public void Init(int totalTurnsCount)
    {
        _alphaDeltaPerTurn = 1.0f / (totalTurnsCount - 1);
        _nightImage.color = ColorConst.TRANSPARENT;
        _nightAlpha = 0;
        _tweensToDo = 0;

        if (_currentTween != null)
        {
            _currentTween.Kill();
            _currentTween = null;
        }

        // OnTurnEnd is static, so each Init must be matched by a Clear to remove this handler.
        EndTurnManager.OnTurnEnd += OnTurnDone;
        Main.Instance.houseImageController.GetLevelBG(OnGetLevelBGDone);
    }

    private void OnGetLevelBGDone(GameObject levelBgContainer)
    {
        if (levelBgContainer == null)
        {
            Debug.LogWarning("Не удалось заполучить фон уровня");
            return;
        }

        var images = levelBgContainer.GetComponentsInChildren<Image>();
        if (images == null || images.Length < 2)
        {
            Debug.LogWarning("Не найдены картинки в фон уровня");
            return;
        }

        _dayImage.sprite = images[0].sprite;
        _nightImage.sprite = images[1].sprite;
    }

    private void OnTurnDone()
    {
        _tweensToDo++;
        if (_currentTween != null)
            return;

        StartNextTween();
    }

    private void StartNextTween()
    {
        Color color = _nightImage.color;
        // The target is read from the image's current color when the tween starts, so queued steps
        // add up instead of overwriting each other.
        color.a += _alphaDeltaPerTurn;

        _currentTween = _nightImage.DOColor(color, TWEEN_DURATION_SECONDS);
        _currentTween.OnComplete(OnTweenDone);
    }

    private void OnTweenDone()
    {
        _tweensToDo--;
        _currentTween = null;

        if (_tweensToDo > 0)
            StartNextTween();
    }

    public void Clear()
    {
        EndTurnManager.OnTurnEnd -= OnTurnDone;
    }
}
