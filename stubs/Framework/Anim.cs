// Replacement for the framework's AnimSystem: tweens of position, scale, rotation and alpha run on
// the frame loop, easing linearly, once or ping-pong N times, then call their completion callback.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum InterpType { Default, OutQuad, InBack, OutCubic, InCubic, InOutExpo, InoutCubic }
public enum RepeatType { Once, PingPang }
public enum PathType { Bezier2 }

public delegate void AnimCallBack(params object[] arg);

public static class AnimSystem
{
    class Tween
    {
        public GameObject go;
        public float delay, time, elapsed;
        public int legs;
        public bool stopped;
        public Action<float> apply;
        public AnimCallBack callBack;
        public object[] args;
    }

    static readonly List<Tween> tweens = new List<Tween>();

    static AnimSystem()
    {
        FrameLoop.Tick += Update;
    }

    /// <summary>
    /// Every tween in this stub eases linearly on Time.deltaTime: the interp, ignoreTimeScale and
    /// pathType arguments are accepted and ignored. By contrast, InterpType values such as OutQuad
    /// or InBack name easing curves that the framework's AnimSystem applies.
    /// </summary>
    static void Add(GameObject go, float delay, float time, RepeatType repeatType, int repeatCount, AnimCallBack callBack, object[] args, Action<float> apply)
    {
        int legs = repeatType == RepeatType.PingPang ? 2 * Math.Max(1, repeatCount) : 1;
        tweens.Add(new Tween { go = go, delay = delay, time = time, legs = legs, callBack = callBack, args = args, apply = apply });
    }

    static void Update()
    {
        foreach (Tween t in tweens.ToArray())
        {
            if (t.stopped) continue;
            if (t.go.destroyed)
            {
                tweens.Remove(t);
                continue;
            }
            t.elapsed += Time.deltaTime;
            if (t.elapsed < t.delay) continue;
            float p = t.time <= 0 ? t.legs : (t.elapsed - t.delay) / t.time;
            if (p < t.legs)
            {
                int leg = (int)p;
                t.apply(leg % 2 == 0 ? p - leg : 1 - (p - leg));
                continue;
            }
            t.apply(t.legs % 2 == 1 ? 1 : 0);
            tweens.Remove(t);
            t.callBack?.Invoke(t.args);
        }
    }

    public static void StopAnim(GameObject animObject, bool isCallBack = false)
    {
        foreach (Tween t in tweens.ToArray())
        {
            if (t.go != animObject) continue;
            t.stopped = true;
            tweens.Remove(t);
            if (isCallBack) t.callBack?.Invoke(t.args);
        }
    }

    public static void Move(GameObject animObject, Vector3? from, Vector3 to, float delayTime = 0, float time = 0.5f, bool isLocal = true,
        InterpType interp = InterpType.Default, bool ignoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1,
        AnimCallBack passBefor = null, AnimCallBack passAfter = null, object[] passBeforObjs = null)
    {
        Transform tr = animObject.transform;
        Vector3 start = from ?? (isLocal ? tr.localPosition : tr.position);
        Add(animObject, delayTime, time, repeatType, repeatCount, passAfter, passBeforObjs, t =>
        {
            if (isLocal) tr.localPosition = Vector3.Lerp(start, to, t);
            else tr.position = Vector3.Lerp(start, to, t);
        });
    }

    public static void BezierMove(GameObject animObject, Vector3 from, Vector3 to, float time, float[] t_Bezier_contral, float delayTime,
        InterpType interp, bool isLocal, PathType pathType, AnimCallBack callBack, object[] args)
    {
        Transform tr = animObject.transform;
        Vector3 control = Vector3.Lerp(from, to, 0.5f) + new Vector3(t_Bezier_contral[0], t_Bezier_contral[1], 0);
        Add(animObject, delayTime, time, RepeatType.Once, -1, callBack, args, t =>
        {
            Vector3 v = Vector3.Lerp(Vector3.Lerp(from, control, t), Vector3.Lerp(control, to, t), t);
            if (isLocal) tr.localPosition = v;
            else tr.position = v;
        });
    }

    public static void Scale(GameObject animObject, Vector3? from, Vector3 to, float time = 0.5f, InterpType interp = InterpType.Default)
    {
        Transform tr = animObject.transform;
        Vector3 start = from ?? tr.localScale;
        Add(animObject, 0, time, RepeatType.Once, -1, null, null, t => tr.localScale = Vector3.Lerp(start, to, t));
    }

    public static void Rotate(GameObject animObject, Vector3? from, Vector3 to, float time, float delayTime, bool isLocal, InterpType interp,
        bool ignoreTimeScale, RepeatType repeatType, int repeatCount, AnimCallBack callBack, object[] args)
    {
        Transform tr = animObject.transform;
        Vector3 start = from ?? tr.localEulerAngles;
        Add(animObject, delayTime, time, repeatType, repeatCount, callBack, args, t => tr.localEulerAngles = Vector3.Lerp(start, to, t));
    }

    public static void AlphaTo(GameObject animObject, float? from, float to, float time = 0.5f, float delayTime = 0)
    {
        UguiAlpha(animObject, from, to, time, delayTime);
    }

    /// <summary>Changes the color alpha of the Graphic and SpriteRenderer components (of the children too when isChild).</summary>
    public static void UguiAlpha(GameObject animObject, float? from = null, float alphaTo = 1, float duration = 0.5f, float delayTime = 0,
        InterpType interp = InterpType.Default, bool isChild = true, bool ignoreTimeScale = false, RepeatType repeatType = RepeatType.Once,
        int repeatCount = -1, AnimCallBack passAfter = null)
    {
        float start = from ?? GetAlpha(animObject);
        Add(animObject, delayTime, duration, repeatType, repeatCount, passAfter, null, t => SetAlpha(animObject, start + (alphaTo - start) * t, isChild));
    }

    static float GetAlpha(GameObject go)
    {
        Graphic graphic = go.GetComponentInChildren<Graphic>();
        if (graphic != null) return graphic.color.a;
        SpriteRenderer sr = go.GetComponentInChildren<SpriteRenderer>();
        return sr != null ? sr.color.a : 1;
    }

    static void SetAlpha(GameObject go, float alpha, bool isChild)
    {
        foreach (Component c in go.components)
        {
            if (c is Graphic g) g.color.a = alpha;
            if (c is SpriteRenderer sr) sr.color.a = alpha;
        }
        if (isChild)
            foreach (Transform child in go.transform.children)
                SetAlpha(child.gameObject, alpha, true);
    }
}
