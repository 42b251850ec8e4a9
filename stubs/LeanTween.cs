// Stand-in for the LeanTween library (outside code, not served): move, scaleY, isTweening,
// delayedCall and setOnComplete, linear over Time.deltaTime, each tween stepped once a frame by a
// hidden MonoBehaviour; tweens that end in the same frame call back in the order they were made.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal Action<float> update;
    internal Action onComplete;

    public LTDescr setOnComplete(Action onComplete) {
        this.onComplete = onComplete;
        return this;
    }
}

public static class LeanTween
{
    class Runner : MonoBehaviour
    {
    }

    static readonly MonoBehaviour runner = new Runner();
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) {
        Vector3 from = gameObject.transform.position;
        return Add(gameObject, time, r => gameObject.transform.position = new Vector3(from.x + (to.x - from.x) * r, from.y + (to.y - from.y) * r, from.z + (to.z - from.z) * r));
    }

    public static LTDescr move(RectTransform rectTransform, Vector3 to, float time) {  // anchoredPosition is the same plane
        return move(rectTransform.gameObject, to, time);
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time) {
        Vector3 scale = gameObject.transform.localScale;
        return Add(gameObject, time, r => gameObject.transform.localScale = new Vector3(scale.x, scale.y + (to - scale.y) * r, scale.z));
    }

    public static LTDescr delayedCall(float delayTime, Action callback) {
        return Add(null, delayTime, r => { }).setOnComplete(callback);
    }

    public static bool isTweening(GameObject gameObject) {
        return tweens.Exists(t => t.target == gameObject);
    }

    static LTDescr Add(GameObject target, float time, Action<float> update) {
        LTDescr tween = new LTDescr { target = target, time = time, update = update };
        tweens.Add(tween);
        runner.StartCoroutine(Run(tween));
        return tween;
    }

    static IEnumerator Run(LTDescr tween) {
        float elapsed = 0;
        do {
            yield return null;
            elapsed += Time.deltaTime;
            tween.update(Math.Min(1, elapsed / tween.time));
        } while (elapsed < tween.time - 0.0001f);
        tweens.Remove(tween);
        tween.onComplete?.Invoke();
    }
}
