/*
 * Holds one placed decor object's position and rotation, checks whether it sits validly inside a
 * room, and can snap back to its last valid placement. Placement is read from the data record by
 * LoadPlacementFromData and read back through GetPosX, GetPosZ and GetRotY. Rotation is kept as an
 * integer target plus a float current angle that callers can move separately. While tracking is
 * on, a kinematic Rigidbody makes trigger callbacks count overlaps with walls, rooms and other
 * decor, and each change notifies the world. FixateCurrentPlacement stores the placement only when
 * those counts are valid.
 */
using UnityEngine;

public class DecorItemView : MonoBehaviour
{
    public PlayerData.House.Decor data;

    public DecorLibItem LibItem {get; private set;}

    /// <summary>
    /// Saved rotation in degrees; GetRotY returns this rather than the displayed angle, so reading
    /// it mid-turn gives the destination.
    /// </summary>
    private int _targetRotY;
    /// <summary>
    /// Displayed angle, set through SetCurrentRotation and applied to the transform; it may be
    /// fractional while it moves toward the target.
    /// </summary>
    private float _currentRotY;

    /// <summary>
    /// Set only by SaveLastValidPlacement; until then the last-valid fields hold their zero
    /// defaults.
    /// </summary>
    public bool canRestoreValidPlacement;
    private int _lastValidRotY;
    private Vector3 _lastValidLocalPosition;

    /// <summary>
    /// Overlap counts are kept only while tracking; each trigger enter increments a count and the
    /// matching exit decrements it.
    /// </summary>
    private bool _isTrackingIntersections;
    private Rigidbody _rigidbodyForIntersectionTracking;
    private int _decorIntersectionCount;
    private int _wallIntersectionCount;
    private int _roomIntersectionCount;

    private WorldView _world;

    public void Init(DecorLibItem libItem, WorldView world)
    {
        LibItem = libItem;
        _world = world;
        
        // Removed at once rather than at frame end, so the object has no Rigidbody when
        // StartIntersectionTracking adds its own; as a trigger, the collider overlaps others
        // without a physical collision response.
        DestroyImmediate(GetComponent<Rigidbody>());
        GetComponent<Collider>().isTrigger = true;

        _targetRotY = 0;
        _currentRotY = _targetRotY;
        UpdateLocalRotation();
    }

    public void LoadPlacementFromData()
    {
        // Height is always 0 relative to the parent; only X and Z come from data.
        transform.localPosition = new Vector3(data.posX, 0, data.posZ);

        _targetRotY = data.rotY;
        _currentRotY = _targetRotY;
        UpdateLocalRotation();

        // Makes the loaded placement the fallback for RestoreValidPlacement.
        SaveLastValidPlacement();
    }

    public float GetPosX()
    {
        return transform.localPosition.x;
    }

    public float GetPosZ()
    {
        return transform.localPosition.z;
    }

    public int GetRotY()
    {
        return _targetRotY;
    }

    public void FixateCurrentPlacement()
    {
        // Invalid placements are not stored, so RestoreValidPlacement still returns to the
        // previous valid one.
        if (TestHasValidIntersections())
        {
            SaveLastValidPlacement();
        }
    }

    private void SaveLastValidPlacement()
    {
        canRestoreValidPlacement = true;
        _lastValidLocalPosition = transform.localPosition;
        _lastValidRotY = _targetRotY;
    }

    public void RestoreValidPlacement()
    {
        transform.localPosition = _lastValidLocalPosition;
        _targetRotY = _lastValidRotY;
        // Snaps the displayed angle to the target, ending any rotation still in progress.
        _currentRotY = _targetRotY;
        UpdateLocalRotation();
    }

    public void SetTargetRotation(int targetRotation)
    {
        _targetRotY = targetRotation;
    }

    public void SetCurrentRotation(float currentRotation)
    {
        _currentRotY = currentRotation;
        UpdateLocalRotation();
    }

    private void UpdateLocalRotation()
    {
        transform.localRotation = Quaternion.Euler(0, _currentRotY, 0);
    }

    public void StartIntersectionTracking()
    {
        if (_isTrackingIntersections) return;

        _isTrackingIntersections = true;
        _decorIntersectionCount = 0;
        _wallIntersectionCount = 0;
        _roomIntersectionCount = 0;
        // Unity raises trigger callbacks only when one collider of the pair has a Rigidbody;
        // kinematic keeps physics from moving the item.
        _rigidbodyForIntersectionTracking = gameObject.AddComponent<Rigidbody>();
        _rigidbodyForIntersectionTracking.isKinematic = true;

        // Reported while all counts are zero, which TestHasValidIntersections treats as invalid
        // until a room trigger enters.
        _world.OnDecorItemIntersectionStatusChanged();
    }

    public void StopIntersectionTracking()
    {
        // Stopping does not notify the world, and Destroy removes the Rigidbody at the end of the
        // frame.
        if (!_isTrackingIntersections) return;

        _isTrackingIntersections = false;
        _decorIntersectionCount = 0;
        _wallIntersectionCount = 0;
        _roomIntersectionCount = 0;
        Destroy(_rigidbodyForIntersectionTracking);
        _rigidbodyForIntersectionTracking = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!_isTrackingIntersections) return;

        // Tags are checked in this order, so a collider tagged wall never counts as room;
        // colliders matching none of the three still notify the world.
        if (other.CompareTag("wall"))
        {
            _wallIntersectionCount++;
        }
        else if (other.CompareTag("room"))
        {
            _roomIntersectionCount++;
        }
        else if (other.gameObject.GetComponent<DecorItemView>() != null)
        {
            _decorIntersectionCount++;
        }

        _world.OnDecorItemIntersectionStatusChanged();
    }

    private void OnTriggerExit(Collider other)
    {
        if (!_isTrackingIntersections) return;

        if (other.CompareTag("wall"))
        {
            _wallIntersectionCount--;
        }
        else if (other.CompareTag("room"))
        {
            _roomIntersectionCount--;
        }
        else if (other.gameObject.GetComponent<DecorItemView>() != null)
        {
            _decorIntersectionCount--;
        }

        _world.OnDecorItemIntersectionStatusChanged();
    }

    public bool TestHasValidIntersections()
    {
        // Example: room 1, wall 0, decor 1 gives false; touching any wall or other decor fails
        // even when inside a room.
        return _roomIntersectionCount > 0 && _wallIntersectionCount == 0 && _decorIntersectionCount == 0;
    }
}
