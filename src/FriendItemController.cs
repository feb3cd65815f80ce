using UnityEngine;

/// <summary>
/// A cell of the friends grid.
/// </summary>
public class FriendItemController : MonoBehaviour
{
    public void Load()
    {
        gameObject.SetActive(true);
    }
}
