/*
 * Asset holding blur values in two groups, one for the translucent image source and one for the
 * translucent images, created from the GarmeRel/BlurSettings asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Blur Settings", menuName = "GarmeRel/BlurSettings", order = 1)]
public class BlurSettings : ScriptableObject
{
    [Header("Translucent Image Source Settings")]
    public float Size;

    /// <summary>
    /// Range bounds only the inspector slider; code can still assign any value.
    /// </summary>
    [Range(0, 6)]
    public int Iteration;

    [Range(0, 6)]
    public int Downsample;

    public int MaxDepth;
    public float MaxUpdateRate;

    [Space(10)]
    [Header("Translucent Image Settings")]
    [Range(0, 1)]
    public float SpriteBlending;

    [Range(-1, 3)]
    public float Vibrancy;

    [Range(-1, 1)]
    public float Brightness;

    [Range(0, 1)]
    public float Flatten;
}
