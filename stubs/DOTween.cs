// A small replacement of DOTween (DG.Tweening), which can't be had here: virtual tweens and
// delayed calls, advanced by the engine stand-in's player loop. Only the members the scripts call.
using System.Collections.Generic;

namespace DG.Tweening;

public delegate void TweenCallback();

public delegate void TweenCallback<in T>(T value);

public class Tween
{
    internal float duration, elapsed;
    internal TweenCallback<float> update;
    internal TweenCallback call, onComplete;

    public Tween OnComplete(TweenCallback action)
    {
        onComplete = action;
        return this;
    }

    /// <summary>Stops the tween where it is, with no more calls back.</summary>
    public void Kill() => DOVirtual.tweens.Remove(this);
}

public static class DOVirtual
{
    internal static readonly List<Tween> tweens = new();

    /// <summary>Goes from one value to the other over the duration, calling back each frame.</summary>
    public static Tween Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
        Start(new Tween { duration = duration, update = part => onVirtualUpdate(from + (to - from) * part) });

    /// <summary>Calls back once after the delay. There is no time scale here to ignore.</summary>
    public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
        Start(new Tween { duration = delay, call = callback });

    static Tween Start(Tween tween)
    {
        tweens.Add(tween);
        return tween;
    }

    /// <summary>Tweens that a callback starts run from the next frame on.</summary>
    internal static void Advance(float deltaTime)
    {
        foreach (Tween tween in tweens.ToArray())
        {
            tween.elapsed += deltaTime;
            // Five frames of 0.02 s add up to a little less than 0.1 in float.
            bool end = tween.elapsed >= tween.duration - 0.0001f;
            tween.update?.Invoke(end ? 1 : tween.elapsed / tween.duration);
            if (!end) continue;
            tweens.Remove(tween);
            tween.call?.Invoke();
            tween.onComplete?.Invoke();
        }
    }
}
