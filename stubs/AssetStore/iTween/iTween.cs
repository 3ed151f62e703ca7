// Stand-in for the iTween asset-store library (headless: tweens advance on the frame loop's Update with Time.deltaTime).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// This stub defines only three ease types, and any other value cast in falls to Ease's default
    /// and runs linearly, while iTween has its own curve for each of its many types.
    /// </summary>
    public enum EaseType { linear, easeInSine, easeOutExpo }

    static readonly List<iTween> tweens = new List<iTween>();

    public string type;
    public bool isRunning;

    string _method;
    Hashtable _args;
    float _time, _delay, _runningTime;
    bool _isLocal, _isPaused, _disposed;
    EaseType _ease;
    Vector3 _from, _to;
    float _fromValue, _toValue;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
    public static void LookTo(GameObject target, Hashtable args) { Launch(target, args, "look", "to"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "float"); }

    public static void Pause() { foreach (var t in tweens) t._isPaused = true; }
    public static void Resume() { foreach (var t in tweens) t._isPaused = false; }

    // type is matched against the start of type + method, as "Move", "MoveTo", "Rotate", "LookTo", "ScaleBy".
    public static void Stop(GameObject target, string type)
    {
        foreach (var t in target.GetComponents<iTween>())
            if ((t.type + t._method).StartsWith(type, StringComparison.OrdinalIgnoreCase)) t.Dispose();
    }

    static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        var t = target.AddComponent<iTween>();
        t.type = type;
        t._method = method;
        t._args = args;
        t._time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        t._delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        t._isLocal = args.Contains("islocal") && (bool)args["islocal"];
        t._ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
        tweens.Add(t);
    }

    // Start values are taken when the tween starts (after its delay); a new tween replaces a running one of the same type.
    void TweenStart()
    {
        foreach (var other in GetComponents<iTween>())
            if (other != this && other.type == type && type != "value" && other.isRunning) other.Dispose();

        switch (type)
        {
            case "move":
                _from = _isLocal ? transform.localPosition : transform.position;
                // In this stub only a Vector3 under "position" is read, while iTween also takes a
                // Transform there, or separate x, y and z keys.
                _to = (Vector3)_args["position"];
                break;
            case "scale":
                _from = transform.localScale;
                _to = (Vector3)_args["scale"];
                break;
            case "rotate":
            case "look":
                _from = _isLocal && type == "rotate" ? transform.localEulerAngles : transform.eulerAngles;
                // In this stub "looktarget" must be a Vector3, while iTween also accepts a
                // Transform.
                _to = type == "rotate" ? (Vector3)_args["rotation"]
                    : Quaternion.LookRotation((Vector3)_args["looktarget"] - transform.position).eulerAngles;
                _to = new Vector3(_from.x + ShortestAngle(_from.x, _to.x), _from.y + ShortestAngle(_from.y, _to.y), _from.z + ShortestAngle(_from.z, _to.z));
                break;
            case "value":
                _fromValue = Convert.ToSingle(_args["from"]);
                _toValue = Convert.ToSingle(_args["to"]);
                break;
        }
        if (_args.Contains("speed"))
        {
            float distance = type == "value" ? Math.Abs(_toValue - _fromValue) : Vector3.Distance(_from, _to);
            _time = distance / Convert.ToSingle(_args["speed"]);
        }
        isRunning = true;
    }

    void Start() { if (_delay <= 0) TweenStart(); }

    void Update()
    {
        if (_disposed || _isPaused) return;
        if (!isRunning)
        {
            _delay -= Time.deltaTime;
            if (_delay > 0) return;
            TweenStart();
        }
        _runningTime += Time.deltaTime;
        float percentage = _time > 0 ? Math.Min(1f, _runningTime / _time) : 1f;
        float e = Ease(percentage);
        Apply(e);
        // For tweens other than value, this stub passes null and ignores "onupdateparams", while
        // iTween sends that argument with the callback.
        if (_args.Contains("onupdate")) Callback("onupdate", type == "value" ? _fromValue + (_toValue - _fromValue) * e : null);
        if (percentage < 1f) return;
        Dispose();
        if (_args.Contains("oncomplete")) Callback("oncomplete", _args["oncompleteparams"]);
    }

    void Apply(float e)
    {
        Vector3 v = _from + (_to - _from) * e;
        switch (type)
        {
            case "move": if (_isLocal) transform.localPosition = v; else transform.position = v; break;
            case "scale": transform.localScale = v; break;
            case "rotate": if (_isLocal) transform.localEulerAngles = v; else transform.eulerAngles = v; break;
            case "look": transform.eulerAngles = v; break;
        }
    }

    float Ease(float p)
    {
        switch (_ease)
        {
            case EaseType.easeInSine: return 1f - MathF.Cos(p * MathF.PI / 2f);
            case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * p);
            default: return p;
        }
    }

    static float ShortestAngle(float from, float to) { return ((to - from) % 360f + 540f) % 360f - 180f; }

    void Callback(string key, object value)
    {
        var target = _args[key + "target"] as GameObject ?? gameObject;
        target.SendMessage((string)_args[key], value, SendMessageOptions.DontRequireReceiver);
    }

    void Dispose()
    {
        isRunning = false;
        _disposed = true;
        tweens.Remove(this);
        Destroy(this);
    }

    void OnDestroy() { tweens.Remove(this); }
}
