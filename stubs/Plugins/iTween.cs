// A small working replacement of the iTween tween library, written from the calls the game's
// scripts make (not from the library itself). Each tween is a component on its target GameObject,
// advanced by the engine's frame loop, and goes with the object when it is destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInQuint, easeOutBack, easeInBack }

    public enum LoopType { none, pingPong }

    enum Kind { Value, Move, Scale, Audio }

    static readonly List<iTween> tweens = new List<iTween>();

    Kind kind;
    Hashtable args;
    string tweenName;
    float time, delay, elapsed, lastRealTime;
    /// <summary>
    /// With no "easetype" given, this stub eases with easeOutQuad, while iTween itself defaults to
    /// easeOutExpo. Ease below knows only these six curves.
    /// </summary>
    EaseType easeType = EaseType.easeOutQuad;
    LoopType loopType;
    bool realTime, local, started, finished;
    float fromValue, toValue, fromVolume, toVolume, fromPitch, toPitch;
    Vector3 fromVector, toVector;
    AudioSource source;

    /// <summary>The argument table: key, value, key, value...</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // An odd trailing argument is dropped silently here, whereas iTween reports an error for
        // an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Tweens a number from "from" to "to", handing each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }

    /// <summary>Tweens the position ("islocal": the localPosition) to "position".</summary>
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }

    /// <summary>Tweens the localScale to "scale".</summary>
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }

    /// <summary>Tweens the volume and pitch of the target's AudioSource.</summary>
    public static void AudioTo(GameObject target, float volume, float pitch, float time)
    {
        Launch(target, Kind.Audio, Hash("volume", volume, "pitch", pitch, "time", time));
    }

    public static int Count(GameObject target) { return target.GetComponents<iTween>().Count(t => !t.finished); }

    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>()) t.Remove();
    }

    public static void StopByName(string name)
    {
        foreach (iTween t in tweens.ToList()) if (t.tweenName == name) t.Remove();
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween t in target.GetComponents<iTween>()) if (t.tweenName == name) t.Remove();
    }

    static float Number(Hashtable args, string key, float otherwise)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;
    }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        t.tweenName = args["name"] as string;
        t.time = Number(args, "time", 1);
        t.delay = Number(args, "delay", 0);
        if (args["easetype"] is EaseType e) t.easeType = e;
        if (args["looptype"] is LoopType l) t.loopType = l;
        t.realTime = args["ignoretimescale"] is bool r && r;
        t.local = args["islocal"] is bool b && b;
        t.lastRealTime = Time.realtimeSinceStartup;
        tweens.RemoveAll(x => !x);
        tweens.Add(t);
    }

    void Update()
    {
        if (finished) return;
        elapsed += realTime ? Time.realtimeSinceStartup - lastRealTime : Time.deltaTime;
        lastRealTime = Time.realtimeSinceStartup;
        if (elapsed < delay) return;
        if (!started)
        {
            started = true;
            Begin();
            Callback("onstart", null);
            if (finished) return;
        }
        float t = time <= 0 ? 1 : (elapsed - delay) / time;
        if (loopType == LoopType.pingPong)
        {
            t %= 2;
            Apply(Ease(t > 1 ? 2 - t : t));
            return;
        }
        if (t < 1)
        {
            Apply(Ease(t));
            return;
        }
        Apply(1);
        Remove();
        Callback("oncomplete", null);
    }

    void Begin()
    {
        switch (kind)
        {
            case Kind.Value:
                // A missing "from" or "to" counts as 0 here, whereas iTween's ValueTo requires
                // both.
                fromValue = Number(args, "from", 0);
                toValue = Number(args, "to", 0);
                break;
            case Kind.Move:
                fromVector = local ? transform.localPosition : transform.position;
                toVector = (Vector3)args["position"];
                break;
            case Kind.Scale:
                fromVector = transform.localScale;
                toVector = (Vector3)args["scale"];
                break;
            case Kind.Audio:
                source = GetComponent<AudioSource>();
                if (!source) { Remove(); return; }
                fromVolume = source.volume;
                fromPitch = source.pitch;
                toVolume = Number(args, "volume", fromVolume);
                toPitch = Number(args, "pitch", fromPitch);
                break;
        }
    }

    void Apply(float e)
    {
        switch (kind)
        {
            case Kind.Value:
                Callback("onupdate", fromValue + (toValue - fromValue) * e);
                break;
            case Kind.Move:
                Vector3 p = fromVector + (toVector - fromVector) * e;
                if (local) transform.localPosition = p; else transform.position = p;
                break;
            case Kind.Scale:
                transform.localScale = fromVector + (toVector - fromVector) * e;
                break;
            case Kind.Audio:
                source.volume = fromVolume + (toVolume - fromVolume) * e;
                source.pitch = fromPitch + (toPitch - fromPitch) * e;
                break;
        }
    }

    float Ease(float t)
    {
        const float s = 1.70158f;
        switch (easeType)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return t * (2 - t);
            case EaseType.easeInQuint: return t * t * t * t * t;
            case EaseType.easeOutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
            case EaseType.easeInBack: return t * t * ((s + 1) * t - s);
            default: return t;
        }
    }

    /// <summary>
    /// Calls the method named under the key on "KEYtarget" (by default this tween's object), with
    /// the value, or else with "KEYparams"; a name that no script has is skipped silently.
    /// </summary>
    void Callback(string key, object value)
    {
        if (!(args[key] is string method)) return;
        GameObject target = args[key + "target"] as GameObject ?? gameObject;
        if (!target) return;
        object param = value ?? args[key + "params"];
        if (param == null) target.SendMessage(method); else target.SendMessage(method, param);
    }

    void Remove()
    {
        finished = true;
        tweens.Remove(this);
        Destroy(this);
    }
}
