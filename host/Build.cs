// Helpers the scene builders share: game objects, UI pieces wired the way a scene wires them, and
// blank placeholder art.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
    public static GameObject Go(string _name, Transform _parent = null, bool _active = true)
    {
        GameObject go = new GameObject(_name);
        if (_parent != null)
        {
            go.transform.SetParent(_parent, false);
        }

        go.SetActive(_active);
        return go;
    }

    public static T Add<T>(string _name, Transform _parent = null, bool _active = true) where T : Component
    {
        return Go(_name, _parent, _active).AddComponent<T>();
    }

    /// <summary>
    /// A UI object: a RectTransform of the given size.
    /// </summary>
    public static GameObject Ui(string _name, Transform _parent, float _width = 100, float _height = 100, bool _active = true)
    {
        GameObject go = Go(_name, _parent, _active);
        RectTransform rt = go.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(_width, _height);
        return go;
    }

    public static Canvas Canvas(string _name, Transform _parent = null)
    {
        GameObject go = Ui(_name, _parent, 1080, 1920);
        Canvas canvas = go.AddComponent<Canvas>();
        go.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
        return canvas;
    }

    public static Image Image(string _name, Transform _parent, bool _active = true)
    {
        Image image = Ui(_name, _parent, 100, 100, _active).AddComponent<Image>();
        image.sprite = Sprite(_name);
        return image;
    }

    public static TextMeshProUGUI Text(string _name, Transform _parent, string _text = "", bool _active = true)
    {
        TextMeshProUGUI text = Ui(_name, _parent, 400, 80, _active).AddComponent<TextMeshProUGUI>();
        text.text = _text;
        return text;
    }

    /// <summary>
    /// A button whose click calls _method on _target, as a scene's persistent onClick entry does.
    /// </summary>
    public static Button Button(string _name, Transform _parent, Object _target, string _method, bool _active = true)
    {
        GameObject go = Ui(_name, _parent, 200, 100, _active);
        go.AddComponent<Image>().sprite = Sprite(_name);
        Button button = go.AddComponent<Button>();
        if (_target != null)
        {
            button.onClick.AddPersistentListener(_target, _method);
        }

        return button;
    }

    /// <summary>
    /// Fills an overlay's bg (a full-screen dimmer) and container (the panel that scales in).
    /// </summary>
    public static Transform Frame(BBaseOverlay _overlay)
    {
        _overlay.bg = Image("bg", _overlay.transform);
        _overlay.bg.color = new Color(0, 0, 0, 0.6f);
        _overlay.container = Ui("container", _overlay.transform, 900, 1200).transform;
        return _overlay.container;
    }

    /// <summary>
    /// A scene's confirm / notice / error dialog (each scene that shows one needs its own). The prefix
    /// and button names keep its objects apart from others of the same scene.
    /// </summary>
    public static BGenericConfirmOverlay ConfirmOverlay(Transform _root, string _prefix = "", string _confirm = "Confirm", string _cancel = "Cancel")
    {
        BGenericConfirmOverlay dialog = Ui("ConfirmOverlay", _root, 1080, 1920).AddComponent<BGenericConfirmOverlay>();
        Transform panel = Frame(dialog);
        Set(dialog, "header", Text(_prefix + "Header", panel));
        Set(dialog, "body", Text(_prefix + "Body", panel));
        Button confirm = Button(_confirm, panel, null, null);
        Ui("Label", confirm.transform).AddComponent<UnityEngine.UI.Text>().text = "OK";
        Set(dialog, "confirm", confirm);
        Set(dialog, "cancel", Button(_cancel, panel, null, null));
        return dialog;
    }

    public static Sprite Sprite(string _name)
    {
        Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100);
        sprite.name = _name;
        return sprite;
    }

    public static AudioClip Clip(string _name, float _length = 1f)
    {
        return new AudioClip(_name, _length);
    }

    /// <summary>
    /// Sets a private or public serialized field by name, as the scene file does.
    /// </summary>
    public static void Set(object _component, string _field, object _value)
    {
        System.Type type = _component.GetType();
        while (type != null)
        {
            System.Reflection.FieldInfo field = type.GetField(_field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (field != null)
            {
                field.SetValue(_component, _value);
                return;
            }

            type = type.BaseType;
        }

        throw new System.MissingFieldException(_component.GetType().Name, _field);
    }
}
