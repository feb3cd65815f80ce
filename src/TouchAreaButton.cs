/*
 * Builds the button's hit area as a child with an invisible Image and a transition-free Button,
 * sized to _sourceImage's preferred size plus touchAreaAdditionalPixelSize on each axis, so a
 * 40x30 image gives 60x50.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchAreaButton : BaseButton
{
	public int touchAreaAdditionalPixelSize = 20;
    [SerializeField]
    private Image _sourceImage;

	protected override void CreateButton ()
	{
	    GameObject touchArea = new GameObject();
	    touchArea.transform.SetParent(transform, false);
	    RectTransform touchTransform = touchArea.AddComponent<RectTransform>();
	    touchTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, _sourceImage.preferredHeight + touchAreaAdditionalPixelSize);
	    touchTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, _sourceImage.preferredWidth + touchAreaAdditionalPixelSize);

	    button = touchArea.AddComponent<Button>();
	    button.transition = Selectable.Transition.None;
	    Image image = touchArea.AddComponent<Image>();
	    image.color = Color.clear;
	}
}
