// Stand-in for DOTween (Demigiant, DG.Tweening): how a looping tween or sequence repeats.
namespace DG.Tweening
{
    public enum LoopType
    {
        /// <summary>Each loop starts again from the start values.</summary>
        Restart,
        /// <summary>Every other loop plays backwards.</summary>
        Yoyo
    }
}
