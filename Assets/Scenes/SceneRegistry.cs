using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What Unity's build settings hold: every scene the code loads, and the prefabs that Resources.Load
/// hands out. A scene is a static class named after it with "Scene" added (NewMenuScene for
/// "NewMenu") and a static Build method; prefabs come from static classes named ...Prefabs with a
/// static Register method.
/// </summary>
public static class SceneRegistry
{
    public static void RegisterAll()
    {
        foreach (Type t in typeof(SceneRegistry).Assembly.GetTypes().Where(t => t.IsAbstract && t.IsSealed))
        {
            if (t.Name.EndsWith("Scene") && t.GetMethod("Build", BindingFlags.Public | BindingFlags.Static) is MethodInfo build)
                Engine.Scenes[t.Name.Substring(0, t.Name.Length - "Scene".Length)] = (Action)Delegate.CreateDelegate(typeof(Action), build);
            else if (t.Name.EndsWith("Prefabs") && t.GetMethod("Register", BindingFlags.Public | BindingFlags.Static) is MethodInfo register)
                register.Invoke(null, null);
        }
    }
}
