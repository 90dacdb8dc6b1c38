// Stand-in for iTween, the tweening library: each tween is an iTween component added to its target. After
// `delay` it runs for `time` seconds with its ease and loop type, and sends onupdate (with the value, for
// ValueTo) and oncomplete (with oncompleteparams) by name to onupdatetarget / oncompletetarget, else to the
// tweened object. Hash keys are read without regard to case. Also the Catmull-Rom path helpers.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Fewer curves than iTween offers: names iTween has that this enum lacks, such as
    /// easeInOutQuart or spring, fail in ToEnum, which logs an error and keeps easeOutExpo.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart,
        easeInQuint, easeOutQuint,
        easeInSine, easeOutSine,
        easeInExpo, easeOutExpo,
        easeInCirc, easeOutCirc,
        easeOutBounce, easeOutBack,
        easeOutElastic, easeInOutElastic
    }

    public enum LoopType { none, loop, pingPong }

    /// <summary>True from the end of the delay until the tween ends.</summary>
    public bool isRunning;
    /// <summary>How far the current run is, from 0 to 1.</summary>
    public float Percentage;

    string type;
    string tweenName;
    Hashtable args;
    float time = 1f, delay;
    EaseType easeType = EaseType.easeOutExpo;
    LoopType loopType = LoopType.none;
    bool isLocal;
    bool started, stopped, paused, reverse;
    float elapsed;

    object valueFrom, valueTo;
    Vector3 vFrom, vTo;
    Renderer[] renderers;
    Color[] colorsFrom, colorsTo;

    // ---- Launching ----

    /// <summary>A Hashtable from alternating keys and values.</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) Debug.LogError("iTween.Hash: an odd number of arguments, the last is left out");
        Hashtable h = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    /// <summary>Sends onupdate each frame with a value going from `from` to `to` (float, Vector2, Vector3, Color or Rect).</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Hashtable a = Clean(args);
        if (!a.ContainsKey("from") || !a.ContainsKey("to") || !a.ContainsKey("onupdate"))
        {
            Debug.LogError("iTween.ValueTo needs from, to and onupdate");
            return;
        }
        Launch(target, a, "value");
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "move"); }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    /// <summary>Moves by amount (or x, y, z) along the object's own axes.</summary>
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Clean(args), "moveby"); }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "scale"); }

    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "rotate"); }

    /// <summary>Changes the material colour of the renderers on the object and under it.</summary>
    public static void ColorTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "color"); }

    /// <summary>Shakes the position by up to amount, less and less, and puts it back at the end.</summary>
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Clean(args), "shake"); }

    static Hashtable Clean(Hashtable args)
    {
        Hashtable a = new Hashtable();
        if (args != null)
            foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
        return a;
    }

    static void Launch(GameObject target, Hashtable a, string type)
    {
        if (target == null) return;
        iTween tw = target.AddComponent<iTween>();
        tw.type = type;
        tw.args = a;
        tw.tweenName = a["name"] as string;
        // Only time sets the duration here. iTween's speed key, which it uses in place of time, is
        // ignored, as are ignoretimescale, onstart callbacks and path keys, so every tween runs on
        // scaled Time.deltaTime for its time.
        if (a.ContainsKey("time")) tw.time = ToFloat(a["time"]);
        if (a.ContainsKey("delay")) tw.delay = ToFloat(a["delay"]);
        if (a.ContainsKey("islocal")) tw.isLocal = (bool)a["islocal"];
        if (a.ContainsKey("easetype")) tw.easeType = ToEnum(a["easetype"], tw.easeType);
        if (a.ContainsKey("looptype")) tw.loopType = ToEnum(a["looptype"], tw.loopType);
    }

    static float ToFloat(object o) { return Convert.ToSingle(o); }

    static T ToEnum<T>(object o, T fallback) where T : struct
    {
        if (o is T) return (T)o;
        T parsed;
        if (o is string && Enum.TryParse((string)o, true, out parsed)) return parsed;
        Debug.LogError("iTween: unknown " + typeof(T).Name + " " + o);
        return fallback;
    }

    // ---- Stopping, pausing ----

    public static void Stop(GameObject target)
    {
        foreach (iTween tw in target.GetComponents<iTween>()) tw.Dispose();
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        Stop(target);
        if (includechildren)
            foreach (Transform child in target.transform) Stop(child.gameObject, true);
    }

    /// <summary>Stops the tweens of the object whose kind (value, move, moveby, scale, rotate, color, shake) starts with type.</summary>
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween tw in target.GetComponents<iTween>())
            if (tw.type.StartsWith(type, StringComparison.OrdinalIgnoreCase)) tw.Dispose();
    }

    /// <summary>Stops the tweens of the object that were given this name.</summary>
    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween tw in target.GetComponents<iTween>())
            if (tw.tweenName == name) tw.Dispose();
    }

    public static void Pause(GameObject target) { Pause(target, false); }

    public static void Pause(GameObject target, bool includechildren) { SetPaused(target, includechildren, true); }

    public static void Resume(GameObject target) { Resume(target, false); }

    public static void Resume(GameObject target, bool includechildren) { SetPaused(target, includechildren, false); }

    static void SetPaused(GameObject target, bool includechildren, bool paused)
    {
        foreach (iTween tw in target.GetComponents<iTween>()) tw.paused = paused;
        if (includechildren)
            foreach (Transform child in target.transform) SetPaused(child.gameObject, true, paused);
    }

    void Dispose()
    {
        stopped = true;
        isRunning = false;
        Destroy(this);
    }

    // ---- Running ----

    void Update()
    {
        if (stopped || paused || type == null) return;
        if (!started)
        {
            delay -= Time.deltaTime;
            if (delay > 0f) return;
            started = true;
            isRunning = true;
            Begin();
        }
        elapsed += Time.deltaTime;
        Percentage = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        Apply(reverse ? 1f - Percentage : Percentage);
        if (Percentage < 1f) return;

        if (loopType == LoopType.none) Complete();
        else
        {
            elapsed = 0f;
            if (loopType == LoopType.pingPong) reverse = !reverse;
        }
    }

    /// <summary>Reads where the tween starts and ends, and stops the object's older tweens of the same kind.</summary>
    void Begin()
    {
        if (type != "value")
            foreach (iTween other in GetComponents<iTween>())
                if (other != this && other.type == type && other.started && !other.stopped) other.Dispose();

        Transform t = transform;
        switch (type)
        {
            case "value":
                valueFrom = args["from"];
                valueTo = args["to"];
                break;
            case "move":
                vFrom = isLocal ? t.localPosition : t.position;
                vTo = Target("position", vFrom, tr => isLocal ? tr.localPosition : tr.position);
                break;
            case "moveby":
                vFrom = t.position;
                vTo = vFrom + t.TransformDirection(Target("amount", Vector3.zero, null));
                break;
            case "scale":
                vFrom = t.localScale;
                vTo = Target("scale", vFrom, tr => tr.localScale);
                break;
            case "rotate":
                vFrom = isLocal ? t.localEulerAngles : t.eulerAngles;
                vTo = Target("rotation", vFrom, tr => isLocal ? tr.localEulerAngles : tr.eulerAngles);
                vTo = new Vector3(vFrom.x + Turn(vFrom.x, vTo.x), vFrom.y + Turn(vFrom.y, vTo.y), vFrom.z + Turn(vFrom.z, vTo.z));
                break;
            case "color":
                renderers = GetComponentsInChildren<Renderer>();
                colorsFrom = new Color[renderers.Length];
                colorsTo = new Color[renderers.Length];
                for (int i = 0; i < renderers.Length; i++)
                {
                    colorsFrom[i] = renderers[i].material.color;
                    // Only a color key sets the target colour here; the r, g, b and a keys that
                    // iTween's ColorTo also accepts are ignored. Without a color key the target
                    // equals the start, so nothing changes. includechildren is ignored as well, so
                    // renderers under the object are always tinted.
                    colorsTo[i] = args.ContainsKey("color") ? (Color)args["color"] : colorsFrom[i];
                }
                break;
            case "shake":
                vFrom = isLocal ? t.localPosition : t.position;
                vTo = Target("amount", Vector3.zero, null);
                break;
        }
    }

    /// <summary>The shortest turn from angle a to angle b, from -180 to 180 degrees.</summary>
    static float Turn(float a, float b)
    {
        float d = (b - a) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return d;
    }

    /// <summary>The vector under key (a Vector3, or a Transform read by fromTransform), else start with x, y, z replaced.</summary>
    Vector3 Target(string key, Vector3 start, Func<Transform, Vector3> fromTransform)
    {
        object v = args[key];
        if (v is Vector3) return (Vector3)v;
        if (v is Transform && fromTransform != null) return fromTransform((Transform)v);
        if (args.ContainsKey("x")) start.x = ToFloat(args["x"]);
        if (args.ContainsKey("y")) start.y = ToFloat(args["y"]);
        if (args.ContainsKey("z")) start.z = ToFloat(args["z"]);
        return start;
    }

    void Apply(float p)
    {
        float e = Ease(easeType, p);
        Transform t = transform;
        object updateValue = args["onupdateparams"];
        switch (type)
        {
            case "value":
                updateValue = Interpolate(valueFrom, valueTo, e);
                break;
            case "move":
                if (isLocal) t.localPosition = Lerp(vFrom, vTo, e); else t.position = Lerp(vFrom, vTo, e);
                break;
            case "moveby":
                t.position = Lerp(vFrom, vTo, e);
                break;
            case "scale":
                t.localScale = Lerp(vFrom, vTo, e);
                break;
            case "rotate":
                if (isLocal) t.localEulerAngles = Lerp(vFrom, vTo, e); else t.eulerAngles = Lerp(vFrom, vTo, e);
                break;
            case "color":
                for (int i = 0; i < renderers.Length; i++)
                    if (renderers[i] != null) renderers[i].material.color = colorsFrom[i] + (colorsTo[i] - colorsFrom[i]) * e;
                break;
            case "shake":
                float left = 1f - p;
                Vector3 offset = p < 1f ? new Vector3(UnityEngine.Random.Range(-vTo.x, vTo.x) * left,
                    UnityEngine.Random.Range(-vTo.y, vTo.y) * left, UnityEngine.Random.Range(-vTo.z, vTo.z) * left) : Vector3.zero;
                if (isLocal) t.localPosition = vFrom + offset; else t.position = vFrom + offset;
                break;
        }
        Callback("onupdate", "onupdatetarget", updateValue);
    }

    void Complete()
    {
        Dispose();
        Callback("oncomplete", "oncompletetarget", args["oncompleteparams"]);
    }

    void Callback(string nameKey, string targetKey, object value)
    {
        string method = args[nameKey] as string;
        if (string.IsNullOrEmpty(method)) return;
        GameObject target = args[targetKey] as GameObject;
        if (target == null) target = gameObject;
        if (value != null) target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    static Vector3 Lerp(Vector3 a, Vector3 b, float e) { return a + (b - a) * e; }

    static object Interpolate(object from, object to, float e)
    {
        if (from is Vector3) return Lerp((Vector3)from, (Vector3)to, e);
        if (from is Vector2) { Vector2 a = (Vector2)from, b = (Vector2)to; return a + (b - a) * e; }
        if (from is Color) { Color a = (Color)from, b = (Color)to; return a + (b - a) * e; }
        if (from is Rect)
        {
            Rect a = (Rect)from, b = (Rect)to;
            return new Rect(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.width + (b.width - a.width) * e, a.height + (b.height - a.height) * e);
        }
        float f = ToFloat(from);
        return f + (ToFloat(to) - f) * e;
    }

    /// <summary>The eased fraction for a linear fraction p, by the usual easing curves.</summary>
    static float Ease(EaseType ease, float p)
    {
        const float HalfPi = Mathf.PI * 0.5f;
        float q = 1f - p;
        switch (ease)
        {
            case EaseType.easeInQuad: return p * p;
            case EaseType.easeOutQuad: return 1f - q * q;
            case EaseType.easeInOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * q * q;
            case EaseType.easeInCubic: return p * p * p;
            case EaseType.easeOutCubic: return 1f - q * q * q;
            case EaseType.easeInOutCubic: return p < 0.5f ? 4f * p * p * p : 1f - 4f * q * q * q;
            case EaseType.easeInQuart: return p * p * p * p;
            case EaseType.easeOutQuart: return 1f - q * q * q * q;
            case EaseType.easeInQuint: return p * p * p * p * p;
            case EaseType.easeOutQuint: return 1f - q * q * q * q * q;
            case EaseType.easeInSine: return 1f - Mathf.Cos(p * HalfPi);
            case EaseType.easeOutSine: return Mathf.Sin(p * HalfPi);
            case EaseType.easeInExpo: return p <= 0f ? 0f : Mathf.Pow(2f, 10f * (p - 1f));
            case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
            case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - p * p);
            case EaseType.easeOutCirc: return Mathf.Sqrt(1f - q * q);
            case EaseType.easeOutBounce: return Bounce(p);
            case EaseType.easeOutBack:
                const float s = 1.70158f;
                return 1f - (s + 1f) * q * q * q + s * q * q;
            case EaseType.easeOutElastic: return Elastic(p);
            case EaseType.easeInOutElastic: return p < 0.5f ? (1f - Elastic(1f - 2f * p)) * 0.5f : (1f + Elastic(2f * p - 1f)) * 0.5f;
        }
        return p;
    }

    static float Bounce(float p)
    {
        const float n = 7.5625f, d = 2.75f;
        if (p < 1f / d) return n * p * p;
        if (p < 2f / d) { p -= 1.5f / d; return n * p * p + 0.75f; }
        if (p < 2.5f / d) { p -= 2.25f / d; return n * p * p + 0.9375f; }
        p -= 2.625f / d;
        return n * p * p + 0.984375f;
    }

    static float Elastic(float p)
    {
        if (p <= 0f || p >= 1f) return p <= 0f ? 0f : 1f;
        const float period = 0.3f;
        return Mathf.Pow(2f, -10f * p) * Mathf.Sin((p - period / 4f) * (2f * Mathf.PI) / period) + 1f;
    }

    // ---- Paths ----

    /// <summary>The point at percent (0 to 1) along a smooth curve through the nodes; past the ends it runs on.</summary>
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        if (path == null || path.Length == 0) return Vector3.zero;
        if (path.Length == 1) return path[0];
        int sections = path.Length - 1;
        int i = Mathf.Clamp(Mathf.FloorToInt(percent * sections), 0, sections - 1);
        float u = percent * sections - i;
        Vector3 a = i > 0 ? path[i - 1] : 2f * path[0] - path[1];
        Vector3 b = path[i], c = path[i + 1];
        Vector3 d = i + 2 < path.Length ? path[i + 2] : 2f * path[i + 1] - path[i];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
    }

    /// <summary>Puts the object at percent along the path.</summary>
    public static void PutOnPath(GameObject target, Vector3[] path, float percent)
    {
        PutOnPath(target.transform, path, percent);
    }

    public static void PutOnPath(Transform target, Vector3[] path, float percent)
    {
        target.position = PointOnPath(path, percent);
    }

    /// <summary>The length of the curve through the nodes, measured in short straight steps.</summary>
    public static float PathLength(Vector3[] path)
    {
        if (path == null || path.Length < 2) return 0f;
        int steps = (path.Length - 1) * 20;
        float length = 0f;
        Vector3 prev = PointOnPath(path, 0f);
        for (int i = 1; i <= steps; i++)
        {
            Vector3 p = PointOnPath(path, (float)i / steps);
            length += Vector3.Distance(prev, p);
            prev = p;
        }
        return length;
    }
}
