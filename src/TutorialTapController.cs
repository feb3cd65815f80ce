using UnityEngine;

/// <summary>
/// Component of the tutorial's full-screen tap panel prefab (Resources "TutorialTapPanel").
/// </summary>
public class TutorialTapController : MonoBehaviour
{
}
