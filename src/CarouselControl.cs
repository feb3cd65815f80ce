/*
 * Lays out a horizontal carousel of texture previews inside a parent RectTransform, with one dot
 * per image in a row offset vertically. The constructor builds an image template object and loads
 * DesignEndSettings from Resources, and Load instantiates one CarouselImage per texture, builds
 * the dots and selects the middle image. SetActiveImage puts the chosen image at full size and
 * centre, then spreads the others symmetrically by distance, smaller and greyer the farther they
 * are. Clear destroys the images, dots and template and unloads the settings asset, leaving no
 * parent or template, so the instance is not loaded again afterwards.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CarouselControl
{
    private static readonly Color IMAGE_INACTIVE_COLOR = new Color32(135, 135, 135, 255);
    /// <summary>
    /// Pixel size of the inner RawImage; the outer frame is 10 larger on each axis.
    /// </summary>
    private const int IMAGE_WIDTH = 825;
    private const int IMAGE_HEIGHT = 464;

    /// <summary>
    /// Scale of the outermost inactive image; nearer ones interpolate between this and 1.
    /// </summary>
    private const float MIN_IMAGE_INACTIVE_SCALE = 0.7f;
    
    private RectTransform _parent;
    private GameObject _imagePrefab;
    private List<CarouselImage> _images = new List<CarouselImage>();
    private Transform _carouselPointContent;
    private Image _lastCarouselPoint;
    private List<Image> _carouselPoints = new List<Image>();
    private DesignEndSettings _settings;
    
    public CarouselControl(RectTransform parent)
    {
        _parent = parent;
        _imagePrefab = CreateImagePrefab();
        _settings = (DesignEndSettings)Resources.Load("DesignEndSettings");
    }

    public bool IsInteractable { get; private set; }

    public RectTransform Parent { get { return _parent; } }

    public void Load(Texture2D[] textures)
    {
        // A new list replaces the old reference; images from an earlier Load are not destroyed
        // here.
        _images = new List<CarouselImage>();

        foreach (Texture2D tex in textures)
        {
            GameObject imageGO = Object.Instantiate(_imagePrefab);
            imageGO.transform.SetParent(_parent, false);

            CarouselImage carouselImage = imageGO.GetComponent<CarouselImage>();
            carouselImage.parent = this;
            carouselImage.Load(tex);
            _images.Add(carouselImage);
        }

        CreateCarouselPoints();

        // Picks the middle index: 5 images give 2, 4 images give 2; with no textures, index 0
        // fails the range check and nothing is selected.
        SetActiveImage(_images.Count / 2);
        IsInteractable = true;
    }
 
    private void CreateCarouselPoints()
    {
        GameObject go = new GameObject();
        go.transform.SetParent(_parent, false);
        HorizontalLayoutGroup g = go.AddComponent<HorizontalLayoutGroup>();
        g.spacing = 30;
        g.childControlHeight = false;
        g.childControlWidth = false;
        g.childForceExpandHeight = false;
        g.childForceExpandWidth = false;
        _carouselPointContent = go.GetComponent<Transform>();

        for (int i = 0; i < _images.Count; i++)
        {
            var pointGo = new GameObject();
            Image im = pointGo.AddComponent<Image>();
            var pointRt = pointGo.GetComponent<RectTransform>();
            pointRt.sizeDelta = new Vector2(24, 24);
            pointGo.transform.SetParent(_carouselPointContent, false);
            im.sprite = _settings.emptyPoint;
            _carouselPoints.Add(im);
        }

        // The row is a child of the parent, so pointsVerticalOffset moves it relative to the
        // carousel centre.
        _carouselPointContent.localPosition = new Vector3(0, _settings.pointsVerticalOffset);

        // Starting from the first dot gives the first SetActiveImage a dot to reset.
        if (_carouselPoints.Count > 0) _lastCarouselPoint = _carouselPoints[0];
    }

    public void SetActiveImage(int index)
    {
        if (index < 0 || index >= _images.Count) return;

        CarouselImage carouselImage = _images[index];
        SetActiveImage(carouselImage);
    }

    public void SetActiveImage(CarouselImage carouselImage)
    {
        IsInteractable = false;

        #region Active image
        carouselImage.TransformTo(Vector3.one, Vector3.zero, Color.white);
        carouselImage.transform.SetAsLastSibling();
        #endregion

        #region Inactive images
        float parentWidthHalf = 0.5f * _parent.rect.width;
        // Horizontal centre of the outermost image: with a 1920-wide parent, 960 + 825 × 0.7 - 825
        // = 712.5.
        float distanceFromPosToBorder = parentWidthHalf + IMAGE_WIDTH * MIN_IMAGE_INACTIVE_SCALE - IMAGE_WIDTH;

        int index = _images.IndexOf(carouselImage);

        int leftTo = index;
        int rightTo = _images.Count - index - 1;
        // range is the larger number of images on either side, so the farthest image on the longer
        // side reaches scale 0.7 and the full border offset; with one image the loop skips every
        // index and never divides by zero.
        int range = leftTo > rightTo ? leftTo : rightTo;

        for (int i = 0; i < _images.Count; i++)
        {
            if (i == index) continue;

            int distance = System.Math.Abs(i - index);

            float scaleStep = (1 - MIN_IMAGE_INACTIVE_SCALE) / range;
            // For 5 images with index 2: range 2, scaleStep 0.15, so neighbours get 0.85 at
            // ±356.25 and the ends 0.7 at ±712.5 (1920-wide parent).
            float scale = 1 - distance * scaleStep;

            float positionStep = 1f / range;
            float xPosition;

            if (i < index)
            {
                xPosition = -distanceFromPosToBorder * distance * positionStep;
            }
            else
            {
                xPosition = distanceFromPosToBorder * distance * positionStep;
            }

            CarouselImage otherCarouselImage = _images[i];
            otherCarouselImage.TransformTo(new Vector3(scale, scale), new Vector3(xPosition, 0), IMAGE_INACTIVE_COLOR);
            // Sibling index falls with distance: for range 2, neighbours get 1 and the outermost
            // images 0.
            otherCarouselImage.transform.SetSiblingIndex(range - distance);
        }
        #endregion

        // The previous dot is emptied before the new one is filled; when both are the same dot it
        // ends up full.
        _lastCarouselPoint.sprite = _settings.emptyPoint;
        _carouselPoints[index].sprite = _settings.fullPoint;
        _lastCarouselPoint = _carouselPoints[index];

        IsInteractable = true;
    }

    public void Hide()
    {
        foreach (CarouselImage image in _images)
        {
            image.Hide();
        }
    }

    public void Clear()
    {
        foreach (CarouselImage image in _images)
        {
            image.Clear();
            image.parent = null;
            Object.Destroy(image.gameObject);
        }

        _images.Clear();

        _parent = null;

        Object.Destroy(_imagePrefab);
        _imagePrefab = null;

        foreach (var carouselPoint in _carouselPoints)
        {
            // Detaching takes the dots out of the layout at once, since Destroy only acts at the
            // end of the frame.
            carouselPoint.gameObject.transform.parent = null;
            Object.Destroy(carouselPoint.gameObject);
        }
        _carouselPoints.Clear();
        _carouselPoints = null;
        if (_carouselPointContent != null) Object.Destroy(_carouselPointContent.gameObject);
        _carouselPointContent = null;
        _lastCarouselPoint = null;
        // The settings asset was loaded in the constructor; unloading it here ties its lifetime to
        // this carousel.
        Resources.UnloadAsset(_settings);
    }

    /// <summary>
    /// Builds a frame Image with a RawImage child and a CarouselImage component; each carousel
    /// entry is an Instantiate copy of this object.
    /// </summary>
    private GameObject CreateImagePrefab()
    {
        GameObject go = new GameObject("carouselImage");
        go.AddComponent<Image>();

        GameObject image = new GameObject("image");
        image.transform.SetParent(go.transform);
        image.AddComponent<RawImage>();

        RectTransform rt = image.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(IMAGE_WIDTH, IMAGE_HEIGHT);

        rt = go.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(IMAGE_WIDTH + 10, IMAGE_HEIGHT + 10);

        go.AddComponent<CarouselImage>();

        return go;
    }
}
