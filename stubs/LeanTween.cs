// Stands in for the LeanTween library: moves a RectTransform over time, then calls back.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal RectTransform rt;
    internal Vector3 from, to;
    internal float time, passed;
    internal Action onComplete;

    public LTDescr setOnComplete(Action action)
    {
        onComplete = action;
        return this;
    }
}

public static class LeanTween
{
    static List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr move(RectTransform rt, Vector3 to, float time)
    {
        // Unsubscribing first keeps exactly one subscription.
        Engine.Frame -= Tick;
        Engine.Frame += Tick;
        LTDescr d = new LTDescr { rt = rt, from = rt.position, to = to, time = time };
        tweens.Add(d);
        return d;
    }

    static void Tick()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            // A tween whose object went inactive is dropped.
            if (!d.rt.gameObject.activeInHierarchy)
            {
                tweens.Remove(d);
                continue;
            }
            d.passed += Time.deltaTime;
            float t = d.time > 0 ? Math.Min(1, d.passed / d.time) : 1;
            d.rt.position = d.from + (d.to - d.from) * t;
            if (t >= 1)
            {
                tweens.Remove(d);
                d.onComplete?.Invoke();
            }
        }
    }
}
