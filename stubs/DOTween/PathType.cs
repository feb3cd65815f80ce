// Stand-in for DOTween (Demigiant, DG.Tweening): how DOPath joins its waypoints.
namespace DG.Tweening
{
    public enum PathType
    {
        Linear,
        CatmullRom
    }
}
