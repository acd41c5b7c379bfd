// Stand-in for DOTween (DG.Tweening): the tween engine. Tweens live in one list that a hidden
// DontDestroyOnLoad object advances by Time.deltaTime each frame; a tween waits out its delay, reads its
// start value, moves to its end value along its ease and fires OnComplete at the end.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Tweens = new List<Tween>();
        private static DOTweenUpdater _updater;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var from = 0f;
            return Add(new Tweener(null, duration, () => from = getter(), t => setter(from + (endValue - from) * t)));
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var from = default(Color);
            return Add(new Tweener(null, duration, () => from = getter(), t =>
            {
                var color = getter();
                color.a = from.a + (endValue - from.a) * t;
                setter(color);
            }));
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return Each(t => Equals(t.id, targetOrId) || Equals(t.target, targetOrId), t => t.Kill(complete));
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (_updater == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _updater = go.AddComponent<DOTweenUpdater>();
            }
            Tweens.Add(tween);
            return tween;
        }

        internal static int Each(Predicate<Tween> match, Action<Tween> action)
        {
            var count = 0;
            foreach (var tween in Tweens.ToArray())
            {
                if (tween.active && match(tween))
                {
                    action(tween);
                    count++;
                }
            }
            return count;
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in Tweens.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }
                // As DOTween's safe mode: a tween whose target was destroyed, or whose setter or
                // callback throws, is killed and the others go on.
                if (tween.target is Object unityObject && unityObject == null)
                {
                    tween.Kill(false);
                    continue;
                }
                try
                {
                    tween.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    tween.Kill(false);
                }
            }
            Tweens.RemoveAll(t => !t.active);
        }
    }

    internal class DOTweenUpdater : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
