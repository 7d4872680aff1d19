// Stand-in for LeanTween: linear tweens over game time. Each tween is an LTDescr component on the
// tweened object, ticked by the frame loop, so a tween whose object is destroyed is dropped.
using System;
using UnityEngine;

public static class LeanTween
{
    public static LTDescr moveZ(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, t.position.z, to, time, z => t.position = new Vector3(t.position.x, t.position.y, z));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Tween(gameObject, t.localPosition.y, to, time, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z));
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Tween(gameObject, from, to, time, null);
    }

    static LTDescr Tween(GameObject gameObject, float from, float to, float time, Action<float> apply)
    {
        var tween = gameObject.AddComponent<LTDescr>();
        tween.from = from;
        tween.to = to;
        tween.time = time;
        tween.apply = apply;
        return tween;
    }
}

public class LTDescr : MonoBehaviour
{
    internal float from, to, time;
    internal Action<float> apply;
    float elapsed;
    Action<float> onUpdate;
    Action onComplete;

    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    void Update()
    {
        elapsed += Time.deltaTime;
        var value = Mathf.Lerp(from, to, elapsed / time);
        apply?.Invoke(value);
        onUpdate?.Invoke(value);
        if (elapsed < time) return;
        Destroy(this);
        onComplete?.Invoke();
    }
}
