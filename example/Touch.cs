/*
 * The phone's touch screen: a tap or a drag on a named object goes to the pointer handlers of the
 * object or its nearest parent that has them, as Unity's event system does, and a tap clicks the
 * object's button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Touch
{
    /// <summary>
    /// GameObject.Find only finds active objects. The exception message is what Program.Run prints
    /// for a bad tap or drag name.
    /// </summary>
    public static GameObject Find(string name)
    {
        GameObject obj = GameObject.Find(name);
        if (obj == null)
        {
            throw new System.ArgumentException("no active object named " + name);
        }
        return obj;
    }

    static Vector2 ScreenPosition(GameObject obj)
    {
        Vector3 pos = obj.transform.position;
        // Scales world x and y from a 1280×720 layout to the screen. For example, (640, 360) on a
        // 1920×1080 screen gives (960, 540).
        return new Vector2(pos.x * UnityEngine.Screen.width / 1280f, pos.y * UnityEngine.Screen.height / 720f);
    }

    /// <summary>
    /// Walks from the object up through its parents. It returns the first component of type T that
    /// is not a disabled Behaviour, or null, which the callers' ?. turns into a skipped event.
    /// </summary>
    static T Handler<T>(GameObject obj) where T : class
    {
        for (Transform t = obj.transform; t != null; t = t.parent)
        {
            foreach (Component c in t.GetComponents<Component>())
            {
                if (c is T handler && (!(c is Behaviour b) || b.enabled))
                {
                    return handler;
                }
            }
        }
        return null;
    }

    static PointerEventData Event(GameObject obj, Vector2 position, Vector2 delta)
    {
        PointerEventData data = new PointerEventData();
        data.position = position;
        data.delta = delta;
        data.pointerCurrentRaycast = new RaycastResult() { gameObject = obj };
        return data;
    }

    public static void Tap(string name)
    {
        GameObject obj = Find(name);
        Vector2 pos = ScreenPosition(obj);
        Host.MouseDown(0);
        Handler<IPointerDownHandler>(obj)?.OnPointerDown(Event(obj, pos, Vector2.zero));
        // A frame passes between press and release, so per-frame code sees them in separate
        // frames.
        Host.Step(1 / 60f);
        Host.MouseUp(0);
        Handler<IPointerUpHandler>(obj)?.OnPointerUp(Event(obj, pos, Vector2.zero));
        Handler<IPointerClickHandler>(obj)?.OnPointerClick(Event(obj, pos, Vector2.zero));
        Host.Step(1 / 60f);
    }

    public static void Drag(string name, float dx, float dy, int steps = 10)
    {
        GameObject obj = Find(name);
        Vector2 pos = ScreenPosition(obj);
        // The move is split evenly over the steps. For example, dx 100 over 10 steps moves 10 per
        // frame, and each OnDrag gets that step as its delta.
        Vector2 delta = new Vector2(dx / steps, dy / steps);
        Host.MouseDown(0);
        Handler<IPointerDownHandler>(obj)?.OnPointerDown(Event(obj, pos, Vector2.zero));
        Host.Step(1 / 60f);
        for (int i = 0; i < steps; i++)
        {
            pos += delta;
            Handler<IDragHandler>(obj)?.OnDrag(Event(obj, pos, delta));
            Host.Step(1 / 60f);
        }
        Host.MouseUp(0);
        // The release is sent at the final position. A drag sends no click.
        Handler<IPointerUpHandler>(obj)?.OnPointerUp(Event(obj, pos, Vector2.zero));
        Host.Step(1 / 60f);
    }

    public static List<string> Screen()
    {
        List<string> lines = new List<string>();
        lines.Add("scene: " + Host.ActiveScene);
        List<string> views = new List<string>();
        // Lists the view names in the order UIManager keeps them, joined with " > ".
        foreach (ViewBase view in MonoSingleton<UIManager>.Instance.Views)
        {
            if (view != null) views.Add(view._viewName);
        }
        lines.Add("views: " + string.Join(" > ", views));
        foreach (GameObject obj in Host.AllObjects)
        {
            Text text = obj.GetComponent<Text>();
            // Lists only texts that are active in the hierarchy, enabled and non-empty. Newlines
            // are printed as " / " so each text fits on one line.
            if (text != null && obj.activeInHierarchy && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                lines.Add("text " + obj.name + ": " + text.text.Replace("\n", " / "));
            }
        }
        return lines;
    }
}
