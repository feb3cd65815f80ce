using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Pages of the photo view, one per photo camera: a horizontal swipe over the pager's area turns
/// the page, and HBox holds one dot per page with the current one lit.
/// </summary>
public class SwipePager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// A swipe must cover this share of the screen width to turn the page.
    /// </summary>
    private const float SWIPE_SCREEN_SHARE = 0.1f;

    [SerializeField]
    private RectTransform _hBox;
    [SerializeField]
    private Image _pointPrefab;
    [SerializeField]
    private Color _currentPointColor = Color.white;
    [SerializeField]
    private Color _pointColor = new Color(1f, 1f, 1f, 0.4f);

    private readonly List<Image> _points = new List<Image>();
    private int _pagesCount;
    private int _currentPage;
    private Vector2 _pressPosition;

    public event Action<int> OnSwipeToPage;

    public RectTransform HBox
    {
        get { return _hBox; }
    }

    /// <summary>
    /// Shows the pager on the first page.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        SetPage(0);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void UpdateCamerasCount(int count)
    {
        _pagesCount = count;

        while (_points.Count < count)
        {
            _points.Add(Instantiate(_pointPrefab, _hBox));
        }

        for (int i = 0; i < _points.Count; i++)
        {
            _points[i].gameObject.SetActive(i < count);
        }

        SetPage(0);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _pressPosition = eventData.position;
    }

    /// <summary>
    /// A swipe to the left shows the next page, to the right the previous one.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        float swipe = eventData.position.x - _pressPosition.x;
        if (Mathf.Abs(swipe) < Screen.width * SWIPE_SCREEN_SHARE)
        {
            return;
        }

        int page = swipe < 0 ? _currentPage + 1 : _currentPage - 1;
        if (page < 0 || page >= _pagesCount)
        {
            return;
        }

        SetPage(page);

        if (OnSwipeToPage != null)
        {
            OnSwipeToPage(page);
        }
    }

    private void SetPage(int page)
    {
        _currentPage = page;
        for (int i = 0; i < _points.Count; i++)
        {
            _points[i].color = i == page ? _currentPointColor : _pointColor;
        }
    }
}
