using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Shorthands for the scenes after a run (and the older menu and high scores): a camera with its
/// canvas, and the sound and music players a scene holds.
/// </summary>
public static class AfterRun
{
    /// <summary>The main camera and a canvas drawn by it; returns the canvas.</summary>
    public static Transform Screen()
    {
        return Make.Canvas("Canvas", Make.Camera("Main Camera", 5)).transform;
    }

    /// <summary>The effects player; built first, so its Awake sets Instance before the scene's scripts use it.</summary>
    public static NoiseMaker Sounds()
    {
        NoiseMaker sounds = Make.Object<NoiseMaker>("Noise Maker");
        sounds.efxSource = sounds.gameObject.AddComponent<AudioSource>();
        return sounds;
    }

    public static MusicMaker Music()
    {
        MusicMaker music = Make.Object<MusicMaker>("Music Maker");
        music.musicSource = music.gameObject.AddComponent<AudioSource>();
        return music;
    }

    /// <summary>A scroll view (view, viewport) whose content is a w x h rectangle at its top; returns the content.</summary>
    public static GameObject ScrollView(Transform parent, string name, float x, float y, float w, float h, float contentHeight)
    {
        GameObject view = Make.Rect(parent, name, x, y, w, h);
        GameObject viewport = Make.Stretch(view.transform, name + " Viewport");
        GameObject content = Make.Rect(viewport.transform, name + " Content", 0, h / 2, w, contentHeight);
        view.AddComponent<UnityEngine.UI.ScrollRect>().content = (RectTransform)content.transform;
        return content;
    }

    /// <summary>What show adds here: how high the scrolling credits are.</summary>
    public static void Describe(StringBuilder sb)
    {
        if (Engine.ActiveScene == "EndCredits" && GameObject.Find("Credits Text") is GameObject credits)
            sb.Append("credits at y ").Append(credits.transform.position.y.ToString("F2", CultureInfo.InvariantCulture)).Append('\n');
    }
}
