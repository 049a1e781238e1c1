// Helpers for the scene builders: objects, UI controls and blank art made the way the Unity
// editor would have saved them, and inspector wiring done as persistent listeners.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the objects, UI controls, art and animators for the scene builders. Every control helper
/// goes through Go and Add, so each control gets its own named object that a command path can
/// reach.
/// </summary>
static class B
{
    /// <summary>
    /// SetParent with worldPositionStays false keeps the new object's identity local transform, so
    /// it sits at the parent's origin. A null parent leaves it a root. The object starts active and
    /// is switched off only when asked.
    /// </summary>
    public static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The position is local to the parent, or world space for a root: Go("Roof", room, 0f, 3.5f)
    /// puts the roof 3.5 above the room's origin.
    /// </summary>
    public static GameObject Go(string name, GameObject parent, float x, float y, float z = 0f)
    {
        GameObject go = Go(name, parent);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Each component gets a fresh child object named name, which stays active unless active is
    /// false.
    /// </summary>
    public static T Add<T>(GameObject parent, string name, bool active = true) where T : Component
    {
        return Go(name, parent, active).AddComponent<T>();
    }

    public static Sprite Sp(string name) { return new Sprite(name); }

    /// <summary>
    /// Names run prefix plus first, first + 1 and so on: Sps("keyboard_", 3) gives keyboard_0,
    /// keyboard_1 and keyboard_2.
    /// </summary>
    public static Sprite[] Sps(string prefix, int count, int first = 0)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++) sprites[i] = Sp(prefix + (first + i));
        return sprites;
    }

    public static Text Text(GameObject parent, string name, string text, bool active = true)
    {
        var t = Add<Text>(parent, name, active);
        t.text = text;
        return t;
    }

    public static Image Image(GameObject parent, string name, string sprite = null, bool active = true)
    {
        var image = Add<Image>(parent, name, active);
        // Without a sprite name the image keeps no sprite, as the dimmed panels and plain icons
        // need.
        if (sprite != null) image.sprite = Sp(sprite);
        return image;
    }

    /// <summary>An icon button named name; with a label, a child "Text" holds it.</summary>
    public static Button Button(GameObject parent, string name, string label = null, bool active = true)
    {
        // The sprite takes the object's own name, so an icon button's art is named after the
        // button.
        Image image = Image(parent, name, name, active);
        var button = image.gameObject.AddComponent<Button>();
        button.targetGraphic = image;
        // The label child is named "Text"; the loops panel finds it by that name to colour the
        // focused tab.
        if (label != null) Text(image.gameObject, "Text", label);
        return button;
    }

    /// <summary>A panel whose background is a button (tapping outside the content closes it).</summary>
    public static Button Panel(GameObject parent, string name, bool active = false)
    {
        Image image = Image(parent, name, null, active);
        // Half-transparent black over everything behind the panel.
        image.color = new Color(0f, 0f, 0f, 0.5f);
        var button = image.gameObject.AddComponent<Button>();
        button.targetGraphic = image;
        return button;
    }

    public static Toggle Toggle(GameObject parent, string name, bool on, ToggleGroup group = null, string label = null)
    {
        Image image = Image(parent, name, name);
        var toggle = image.gameObject.AddComponent<Toggle>();
        toggle.targetGraphic = image;
        toggle.isOn = on;
        toggle.group = group;
        // A toggle's label child is "Label", not "Text" as on a button.
        if (label != null) Text(image.gameObject, "Label", label);
        return toggle;
    }

    public static Slider Slider(GameObject parent, string name, float value = 0f)
    {
        var slider = Add<Slider>(parent, name);
        slider.value = value;
        return slider;
    }

    /// <summary>
    /// Returns the event itself, so an event can be built and wired in one expression.
    /// </summary>
    public static T On<T>(this T e, Object target, string method) where T : UnityEventBase
    {
        e.AddPersistentListener(target, method);
        return e;
    }

    /// <summary>
    /// Returns the button rather than its event, so a caller can wire it and keep the button.
    /// </summary>
    public static Button Wire(this Button b, Object target, string method)
    {
        b.onClick.AddPersistentListener(target, method);
        return b;
    }

    public static RuntimeAnimatorController Controller(params string[] states)
    {
        var controller = new RuntimeAnimatorController { name = "Controller" };
        controller.animationClips = new AnimationClip[states.Length];
        // Each state becomes a half-second clip, in the order given.
        for (int i = 0; i < states.Length; i++) controller.animationClips[i] = new AnimationClip(states[i], 0.5f);
        return controller;
    }

    public static Animator Animator(GameObject go, params string[] states)
    {
        var animator = go.AddComponent<Animator>();
        // With no state names the animator gets no controller; the panels that call Animator(root)
        // rely on that.
        if (states.Length > 0) animator.runtimeAnimatorController = Controller(states);
        return animator;
    }

    /// <summary>"Scroll View/Viewport/Content" under parent, as Unity's scroll view template makes.</summary>
    public static ScrollRect ScrollView(GameObject parent, out ContentSizeFitter content)
    {
        var scrollRect = Add<ScrollRect>(parent, "Scroll View");
        GameObject viewport = Go("Viewport", scrollRect.gameObject);
        content = Add<ContentSizeFitter>(viewport, "Content");
        // The content's transform is cast to RectTransform, and the cast throws if it is not one.
        scrollRect.content = (RectTransform)content.transform;
        return scrollRect;
    }

    public static Camera Camera(string name, float x, float y, float z, bool orthographic)
    {
        var camera = Go(name, null, x, y, z).AddComponent<Camera>();
        // The tag lets Camera.main find this camera, which the commands use to turn world
        // positions into screen points.
        camera.tag = "MainCamera";
        camera.orthographic = orthographic;
        return camera;
    }
}
