// Stand-in for DOTween (Demigiant, DG.Tweening): the callback type of OnComplete and OnKill.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}
