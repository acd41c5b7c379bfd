// Stand-in for DOTween's UI module (DOTweenModuleUI): the CanvasGroup fade.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var from = 0f;
            return DOTween.Add(new Tweener(target, duration, () => from = target.alpha,
                t => target.alpha = from + (endValue - from) * t));
        }
    }
}
