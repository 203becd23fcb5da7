// Scene builders of the example (the engine's part): registration, helpers and the preloader scene.
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The three game scene names all map to Game, which tells them apart by the active scene's
    /// name. Prefabs are built after the scenes are registered.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("preloader", Preloader);
        Host.RegisterScene("menu", Menu);
        Host.RegisterScene("lobby", Lobby);
        foreach (string s in new[] { "forest", "castle", "tower" }) Host.RegisterScene(s, Game);
        Prefabs.Register();
    }

    static void Preloader()
    {
        Go("Preloader").AddComponent<Preloader>();
        OnlineManager om = Go("OnlineManager").AddComponent<OnlineManager>();
        om.audio_source_ambient = Src("AmbientAudio", om.transform);
        om.audio_source_ambient.loop = true;
        om.audio_source_button = Src("ButtonAudio", om.transform);
        Go("PhotonConnection").AddComponent<PhotonConnection>();
        Go("GAManager").AddComponent<GAManager>();
        TranslationManager tm = Go("TranslationManager").AddComponent<TranslationManager>();
        // Reads translation.xml next to the program. If the file is absent, File.ReadAllText
        // throws.
        tm.XmlFile = new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "translation.xml")));
    }

    /// <summary>
    /// SetParent with false keeps local values, so a child starts at its parent's origin.
    /// </summary>
    internal static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    internal static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Go(name, parent, active).AddComponent<T>();
    }

    internal static GameObject Ui(string name, Transform parent, bool active = true)
    {
        GameObject g = Go(name, parent, active);
        g.AddComponent<RectTransform>();
        return g;
    }

    internal static Text Txt(string name, Transform parent, string text = "", bool active = true)
    {
        Text t = Ui(name, parent, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The sprite is named after the object, which is why many sprite names match object names.
    /// </summary>
    internal static Image Img(string name, Transform parent, bool active = true)
    {
        Image i = Ui(name, parent, active).AddComponent<Image>();
        i.sprite = Spr(name);
        return i;
    }

    /// <summary>
    /// With a null action the button has no listener, and callers add one themselves.
    /// </summary>
    internal static Button Btn(string name, Transform parent, UnityAction action, bool active = true)
    {
        Button b = Img(name, parent, active).gameObject.AddComponent<Button>();
        if (action != null) b.onClick.AddListener(action);
        return b;
    }

    internal static InputField Field(string name, Transform parent, UnityAction<string> end = null)
    {
        InputField f = Ui(name, parent).AddComponent<InputField>();
        if (end != null) f.onEndEdit.AddListener(end);
        return f;
    }

    internal static AudioSource Src(string name, Transform parent)
    {
        AudioSource a = Add<AudioSource>(name, parent);
        a.clip = Clip(name);
        return a;
    }

    internal static Sprite Spr(string name) { return Sprite.Create(name); }

    /// <summary>
    /// Each clip lasts one second: 44100 samples at 44100 Hz, mono, not streamed.
    /// </summary>
    internal static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

    /// <summary>
    /// Has no parent, so each scene's canvas is a root object.
    /// </summary>
    internal static Transform Canvas()
    {
        return Ui("Canvas", null).AddComponent<Canvas>().transform;
    }
}
