using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shorthands for the scene and prefab builders, making what a Unity scene file holds: objects,
/// components and their inspector values. UI is laid out in screen pixels from its canvas's
/// centre (x right, y up), on a 1080 x 1920 portrait screen.
/// </summary>
public static class Make
{
    /// <summary>An object under parent (at the root when null) at a local position.</summary>
    public static GameObject Object(string name, Transform parent = null, float x = 0, float y = 0)
    {
        GameObject g = new GameObject(name);
        if (parent != null)
        {
            if (parent is RectTransform) g.AddComponent<RectTransform>();
            g.transform.SetParent(parent, false);
        }
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>An object holding one component of type T.</summary>
    public static T Object<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
    {
        return Object(name, parent, x, y).AddComponent<T>();
    }

    /// <summary>An orthographic camera tagged MainCamera, looking from z -10.</summary>
    public static Camera Camera(string name, float size, float x = 0, float y = 0)
    {
        GameObject g = Object(name, null, x, y);
        g.transform.localPosition = new Vector3(x, y, -10);
        g.tag = "MainCamera";
        Camera camera = g.AddComponent<Camera>();
        camera.orthographicSize = size;
        return camera;
    }

    /// <summary>A canvas drawn on the screen (by the camera when one is given, else over everything).</summary>
    public static GameObject Canvas(string name, Camera camera = null)
    {
        GameObject g = new GameObject(name);
        g.AddComponent<RectTransform>();
        Canvas canvas = g.AddComponent<Canvas>();
        canvas.renderMode = camera == null ? RenderMode.ScreenSpaceOverlay : RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = camera;
        return g;
    }

    /// <summary>A UI rectangle of w x h pixels centred at x, y of its parent.</summary>
    public static GameObject Rect(Transform parent, string name, float x, float y, float w, float h)
    {
        GameObject g = Object(name, parent, x, y);
        if (!(g.transform is RectTransform)) g.AddComponent<RectTransform>();
        ((RectTransform)g.transform).sizeDelta = new Vector2(w, h);
        return g;
    }

    /// <summary>A UI rectangle that fills its parent.</summary>
    public static GameObject Stretch(Transform parent, string name)
    {
        GameObject g = Rect(parent, name, 0, 0, 0, 0);
        RectTransform rt = (RectTransform)g.transform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        return g;
    }

    public static Text Text(Transform parent, string name, string text, float x = 0, float y = 0, float w = 800, float h = 100, int fontSize = 40)
    {
        Text t = Rect(parent, name, x, y, w, h).AddComponent<Text>();
        t.text = text;
        t.fontSize = fontSize;
        return t;
    }

    public static Image Image(Transform parent, string name, float x, float y, float w, float h)
    {
        return Rect(parent, name, x, y, w, h).AddComponent<Image>();
    }

    /// <summary>A full-screen overlay image, dimmed by alpha (the last child of a panel, over the rest).</summary>
    public static Image Overlay(Transform parent, string name, float alpha = 0)
    {
        Image image = Stretch(parent, name).AddComponent<Image>();
        image.color = new Color(0, 0, 0, alpha);
        return image;
    }

    /// <summary>A button with an image, a label child named "name Label" and a collider of its size, calling onClick when pressed.</summary>
    public static Button Button(Transform parent, string name, string label, UnityAction onClick, float x, float y, float w = 500, float h = 140)
    {
        GameObject g = Rect(parent, name, x, y, w, h);
        g.AddComponent<Image>();
        Button button = g.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        Collider(g, w, h);
        if (label != null) Text(g.transform, name + " Label", label, 0, 0, w, h);
        return button;
    }

    /// <summary>A box collider of w x h in the object's own units (pixels under a canvas).</summary>
    public static BoxCollider2D Collider(GameObject g, float w, float h)
    {
        BoxCollider2D box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        return box;
    }

    /// <summary>A blank placeholder picture with a name.</summary>
    public static Sprite Picture(string name)
    {
        Sprite sprite = UnityEngine.Sprite.Create(null, new UnityEngine.Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    /// <summary>A sprite with a placeholder picture.</summary>
    public static SpriteRenderer Sprite(GameObject g, string resourcePath = "Deck/Background")
    {
        SpriteRenderer renderer = g.AddComponent<SpriteRenderer>();
        renderer.sprite = Resources.Load<Sprite>(resourcePath);
        return renderer;
    }
}
