/*
 * Animates one caterpillar road tile from Tick, using accumulated milliseconds rather than frame
 * time. A pooled plane scrolls its texture continuously. A child sprite pulses its alpha on a
 * periodic schedule staggered by the tile's order along the road. On a second schedule, staggered
 * also by road id, the road layer is asked to blink the stars around the tile. OnCaterpillarWin
 * arms a delayed shrink; once it begins, the idle animations stop and the road layer drops this
 * tile's border lines.
 */
using QuickPool;
using UnityEngine;

public class CaterpillarRoadCEV : BaseCellElementView
{
    private CaterpillarRoadCED _roadCED;
    private CellView _cellView;
    private CellData _cellData;

    /// <summary>
    /// Times are milliseconds of accumulated Tick time; the alphas are the sprite's resting and
    /// peak opacity.
    /// </summary>
    private const int TILE_BLICK_PERIOD = 3000;
    private const int TILE_BLICK_STEP_TIME = 33;
    private const int TILE_BLICK_TWEEN_TIME = 333;
    private const float TILE_BLICK_NORMAL_ALPHA = 0.083f;
    private const float TILE_BLICK_BRIGHT_ALPHA = 0.44f;
    
    private const int STAR_BLICK_PERIOD = 5000;
    private const int STAR_BLICK_STEP_TIME = 150;
    private const int STAR_BLICK_TIME_SHIFT_BY_ROAD_ID = 1000;

    private GameObject _leftTop;
    private GameObject _leftBottom;
    private GameObject _rightTop;
    private GameObject _rightBottom;
    private GameObject _horizontal;
    private GameObject _vertical;

    private MeshRenderer _mr;
    private Material _animMaterial;
    private float _animMaterialTimeOffset;

    private int _totalTimePassed;
    private int _blickTimeStamp;
    private int _starBlickTimeStamp;
    private SpriteRenderer _blickRenderer;
    private int _disappearTimeStamp;
    private bool _disapperaingStarted;

    public CaterpillarRoadCEV()
    {
    }

    public override void Load(CellView cellView, BaseCellElementData element)
    {
        base.Load(cellView, element);

        _roadCED = element as CaterpillarRoadCED;
        _roadCED.listener = this;
        _cellView = cellView;
        _cellData = _cellView.data;
        
        // Offsets the scroll by diagonal position so neighboring tiles are out of phase: cell
        // (2,3) adds 0.25.
        _animMaterialTimeOffset = (_cellData.row + _cellData.col) * 0.05f;
        // The first pulse comes after one period plus 33 ms per order step: order 4 starts at 3000
        // + 132 = 3132 ms.
        _blickTimeStamp = _roadCED.Order * TILE_BLICK_STEP_TIME + TILE_BLICK_PERIOD;
        // Stars use the same idea with 150 ms steps and a 1000 ms shift per road: order 2 on road
        // 1 first blinks at 300 + 5000 + 1000 = 6300 ms.
        _starBlickTimeStamp = _roadCED.Order * STAR_BLICK_STEP_TIME + STAR_BLICK_PERIOD +
                              _roadCED.RoadId * STAR_BLICK_TIME_SHIFT_BY_ROAD_ID;
        
        AddIdleAnim();
    }

    void AddIdleAnim()
    {
        _baseAnim = CreateSegment();
        _baseAnim.transform.SetParent(_cellView.backLayer);
        _cellView.fieldView.AddFromCellToShellLayer(_baseAnim);
        _baseAnim.transform.position += new Vector3(0, 0, 0.1f);
    }

    private GameObject CreateSegment()
    {
        GameObject holder = null;
        
        holder = PFPoolManager.Instance.Spawn("color_plane_01");
        _animMaterial = holder.GetComponentInChildren<MeshRenderer>().material;
        // The pulsing sprite is expected as the first child of the spawned plane.
        _blickRenderer = holder.transform.GetChild(0).GetComponent<SpriteRenderer>();

        return holder;
    }

    public override void Clear()
    {
        if (_baseAnim)
        {
            _baseAnim.Despawn();
        }
        _view = null;
        _roadCED = null;
        base.Clear();
    }

    public override void Tick(int timePassed)
    {
        _totalTimePassed += timePassed;
        if (!_disapperaingStarted)
        {
            // The offset moves 0.2 texture units per second of accumulated time.
            _animMaterial.mainTextureOffset = new Vector2(-0.0002f *_totalTimePassed + _animMaterialTimeOffset, 0);
            
            if (_totalTimePassed > _blickTimeStamp)
            {
                TickBlick();
            }
            if (_totalTimePassed > _starBlickTimeStamp)
            {
                TickStars();
            }
        }

        // Zero means no disappearance is armed, or it has finished, so the stamp doubles as a
        // flag.
        if (_disappearTimeStamp != 0 && _totalTimePassed > _disappearTimeStamp)
        {
            TickDisappearing();
        }
    }

    private void TickBlick()
    {
        var deltaTime = _totalTimePassed - _blickTimeStamp;
        float alpha;
        // Each pulse rises linearly to the bright alpha over 333 ms, falls back over the next 333
        // ms, then rests. The first tick past 666 ms moves the stamp one period ahead. At
        // deltaTime 166 the alpha is about 0.083 + 0.357 * 166 / 333 ≈ 0.26.
        if (deltaTime < TILE_BLICK_TWEEN_TIME)
        {
            alpha = TILE_BLICK_NORMAL_ALPHA + (TILE_BLICK_BRIGHT_ALPHA - TILE_BLICK_NORMAL_ALPHA) * deltaTime / TILE_BLICK_TWEEN_TIME;
        }
        else if (deltaTime < TILE_BLICK_TWEEN_TIME * 2)
        {
            alpha = TILE_BLICK_BRIGHT_ALPHA + (TILE_BLICK_NORMAL_ALPHA - TILE_BLICK_BRIGHT_ALPHA) * (deltaTime - TILE_BLICK_TWEEN_TIME) / TILE_BLICK_TWEEN_TIME;
        }
        else
        {
            alpha = TILE_BLICK_NORMAL_ALPHA;
            _blickTimeStamp += TILE_BLICK_PERIOD;
        }

        _blickRenderer.color = new Color(1, 1, 1, alpha);
    }

    void TickStars()
    {
        _view.fieldView.caterpillarRoadLayer.BlinkStars(_roadCED, _totalTimePassed);
        // The next star request is one 5000 ms period later; each star throttles repeats on its
        // own.
        _starBlickTimeStamp += STAR_BLICK_PERIOD;
    }

    public void OnCaterpillarWin()
    {
        // Staggers by 75 ms per order so tiles vanish one after another along the road: order 4
        // starts 300 ms after the win.
        _disappearTimeStamp = _totalTimePassed + _roadCED.Order * 75;
    }

    private void TickDisappearing()
    {
        // The layer is told only on the first disappearing tick, because each call decrements the
        // line counts.
        if (!_disapperaingStarted)
        {
            _view.fieldView.caterpillarRoadLayer.OnRoadItemDisappear(_roadCED);
        }

        _disapperaingStarted = true;

        var deltaTime = _totalTimePassed - _disappearTimeStamp;
        if (deltaTime < 300)
        {
            // Scale shrinks linearly from 1 to 0 over 300 ms: at 150 ms it is 0.5.
            var scale = (300 - deltaTime) / 300f;
            _baseAnim.transform.localScale = new Vector3(scale, scale);
        }
        else
        {
            _baseAnim.transform.localScale = Vector3.zero;
            // Zeroing the stamp stops further calls here, while _disapperaingStarted stays true so
            // the idle animation does not resume.
            _disappearTimeStamp = 0;
        }
    }
}
