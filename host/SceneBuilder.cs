using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene of the game, built in code as Unity's scene file would hold it (scene files are not written).
/// This part holds the small builders that the other parts share.
/// </summary>
public static partial class GameScene
{
    /// <summary>Loads the scene: every object is built, then each one gets Awake and OnEnable in creation order.</summary>
    public static void Load()
    {
        Engine.LoadScene(() =>
        {
            BuildWorld();
            BuildUI();
            Link();
        });
    }

    /// <summary>The managers, the pools and the world (GameSceneWorld.cs).</summary>
    static partial void BuildWorld();
    /// <summary>The canvas, the views and their buttons (GameSceneUI.cs).</summary>
    static partial void BuildUI();
    /// <summary>The references from the managers to the UI (GameSceneUI.cs).</summary>
    static partial void Link();

    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static GameObject Go(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = Go(name, parent);
        go.transform.localPosition = localPosition;
        return go;
    }

    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    static T Add<T>(string name, Transform parent = null) where T : Component { return Go(name, parent).AddComponent<T>(); }

    /// <summary>Sets a serialized field by name, private ones too, as the scene file does.</summary>
    static void Set(object target, string field, object value) { Serializer.Set(target, field, value); }

    static RectTransform Rect(string name, Transform parent, bool active = true)
    {
        GameObject go = Go(name, parent, active);
        return go.AddComponent<RectTransform>();
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Rect(name, parent).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A label whose text TextLocalizer fills from the localization table.</summary>
    static Text Label(string name, Transform parent, LocalizationKey key)
    {
        Text t = Label(name, parent);
        t.gameObject.AddComponent<TextLocalizer>().key = key;
        return t;
    }

    static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick = null)
    {
        RectTransform rt = Rect(name, parent);
        rt.gameObject.AddComponent<Image>();
        Button b = rt.gameObject.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }
}
