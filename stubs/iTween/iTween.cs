/*
 * Stand-in for the iTween tweening library: MoveTo and RotateTo with the keys x, y, z, speed,
 * time and islocal. Like the library, each tween is a component on the moved object that carries
 * it toward the target frame by frame in scaled time and stops there; the easing is linear, the
 * only one the project asks for. A new tween of the same kind replaces a running one.
 */
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    bool rotate, local, stopped;
    Vector3 from, to;
    float duration, elapsed;

    /// <summary>A table of the key and value pairs given in turn.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, false);

    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, true);

    static void Launch(GameObject target, Hashtable args, bool rotate)
    {
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running.rotate == rotate) running.Stop();
        }
        iTween tween = target.AddComponent<iTween>();
        tween.rotate = rotate;
        tween.local = args["islocal"] is bool local && local;
        tween.from = tween.Current();
        tween.to = new Vector3(Value(args, "x", tween.from.x), Value(args, "y", tween.from.y), Value(args, "z", tween.from.z));
        tween.duration = args.ContainsKey("time")
            ? Convert.ToSingle(args["time"])
            : (tween.to - tween.from).magnitude / Convert.ToSingle(args["speed"]);
    }

    static float Value(Hashtable args, string key, float current) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : current;

    Vector3 Current()
    {
        if (rotate) return local ? transform.localEulerAngles : transform.rotation.eulerAngles;
        return local ? transform.localPosition : transform.position;
    }

    void Apply(Vector3 value)
    {
        if (rotate && local) transform.localRotation = Quaternion.Euler(value.x, value.y, value.z);
        else if (rotate) transform.rotation = Quaternion.Euler(value.x, value.y, value.z);
        else if (local) transform.localPosition = value;
        else transform.position = value;
    }

    void Stop()
    {
        stopped = true;
        Destroy(this);
    }

    void Update()
    {
        if (stopped) return;
        elapsed += Time.deltaTime;
        float done = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
        Apply(from + (to - from) * done);
        if (done >= 1f) Stop();
    }
}
