// Stand-in for DOTween (Demigiant, DG.Tweening.Core): the getter and setter a generic tween
// (DOTween.To and every shortcut) reads its start value through and writes each step through.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
