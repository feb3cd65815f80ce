/*
 * Asset holding the dot sprites and row offset for the carousel, which CarouselControl loads from
 * Resources by the name "DesignEndSettings".
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DesignEndSettings", menuName = "Settings/DesignEndSettings", order = 1)]
public class DesignEndSettings : ScriptableObject
{
    public int pointsVerticalOffset;

    public Sprite fullPoint;

    public Sprite emptyPoint;
}
