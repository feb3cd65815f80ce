/*
 * Tints the four trail renderers through the _TintColor material property. color[0] goes to both
 * first trails and color[1] to both second trails, so the array needs at least two entries.
 */
using UnityEngine;

public class SuperStrippedView : MonoBehaviour
{
    [SerializeField]
    private TrailRenderer rightTrailRenderer1 = null, rightTrailRenderer2 = null,
        leftTrailRenderer1 = null, leftTrailRenderer2 = null;

    public void SetColor(Color[] color)
    {
        rightTrailRenderer1.material.SetColor("_TintColor", color[0]);
        leftTrailRenderer1.material.SetColor("_TintColor", color[0]);

        rightTrailRenderer2.material.SetColor("_TintColor", color[1]);
        leftTrailRenderer2.material.SetColor("_TintColor", color[1]);
    }
}
