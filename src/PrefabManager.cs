/*
 * Scene component exposing one prefab reference set in the Inspector.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour
{
    public GameObject FriendItemPrefab;
}
