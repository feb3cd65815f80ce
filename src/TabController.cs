/*
 * Reports pointer presses and releases on this UI element through optional callbacks, and switches
 * between its default and selected views.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TabController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public System.Action onPointerDown;
    public System.Action onPointerUp;

    [SerializeField]
    private GameObject defaultView;
    [SerializeField]
    private GameObject selectedView;

    public RectTransform RectTransform
    {
        get;
        private set;
    }

    void Start()
    {
        // RectTransform stays null until Unity runs Start, so it cannot be read right after the
        // object is instantiated.
        RectTransform = GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onPointerDown != null)
            onPointerDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onPointerUp != null)
            onPointerUp();
    }

    public void Select(bool value)
    {
        defaultView.SetActive(!value);
        selectedView.SetActive(value);
    }
}
