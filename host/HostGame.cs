// The engine's part: registers every scene and prefab builder, loads the boot scene, and turns typed
// taps into button clicks and pointer presses.
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class HostGame
{
    public const string BootScene = "Boot";

    private static bool registered;

    /// <summary>
    /// Registers every scene and prefab with the engine stand-in (once).
    /// </summary>
    public static void Register()
    {
        if (registered)
        {
            return;
        }

        registered = true;
        BootScenes.Register();
        UpgradeScene.Register();
        GameplayScene.Register();
    }

    public static void Boot()
    {
        Register();
        // A fixed seed, so every run of the same taps plays the same.
        UnityEngine.Random.InitState(1);
        SceneManager.LoadScene(BootScene);
        Engine.Frame();
    }

    public static void Wait(float _seconds)
    {
        Engine.Run(_seconds);
    }

    /// <summary>
    /// Clicks the active, interactable button named _name, as a finger on the screen would.
    /// </summary>
    public static bool Tap(string _name)
    {
        Button button = Object.FindObjectsOfType<Button>().LastOrDefault(b => b.gameObject.name == _name && b.interactable);
        if (button == null)
        {
            return false;
        }

        button.onClick.Invoke();
        Engine.Frame();
        return true;
    }

    /// <summary>
    /// Swipes the scroll view holding the object named _name by _amount of its range, then lifts
    /// the finger (drag, then end of drag, to the object's drag handlers).
    /// </summary>
    public static bool Drag(string _name, float _amount)
    {
        GameObject target = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).LastOrDefault(g => g.name == _name);
        ScrollRect scroll = target == null ? null : target.GetComponentInParent<ScrollRect>();
        if (scroll == null)
        {
            return false;
        }

        PointerEventData data = new PointerEventData(null);
        scroll.horizontalNormalizedPosition += _amount;
        foreach (IDragHandler handler in target.GetComponents<MonoBehaviour>().OfType<IDragHandler>())
        {
            handler.OnDrag(data);
        }

        Engine.Frame();
        foreach (IEndDragHandler handler in target.GetComponents<MonoBehaviour>().OfType<IEndDragHandler>())
        {
            handler.OnEndDrag(data);
        }

        Engine.Frame();
        return true;
    }

    public static bool Down(string _name)
    {
        return pointer(_name, true);
    }

    public static bool Up(string _name)
    {
        return pointer(_name, false);
    }

    private static bool pointer(string _name, bool _down)
    {
        GameObject target = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).LastOrDefault(g => g.name == _name);
        if (target == null)
        {
            return false;
        }

        PointerEventData data = new PointerEventData(null);
        foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
        {
            if (_down && behaviour is IPointerDownHandler)
            {
                ((IPointerDownHandler)behaviour).OnPointerDown(data);
            }
            else if (!_down && behaviour is IPointerUpHandler)
            {
                ((IPointerUpHandler)behaviour).OnPointerUp(data);
            }
        }

        Engine.Frame();
        return true;
    }

    /// <summary>
    /// The active scene, then the visible texts and the buttons that can be tapped.
    /// </summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (TMP_Text text in Object.FindObjectsOfType<TMP_Text>())
        {
            if (!string.IsNullOrWhiteSpace(text.text))
            {
                sb.AppendLine("text " + text.gameObject.name + ": " + text.text.Replace("\n", " / "));
            }
        }

        foreach (Text text in Object.FindObjectsOfType<Text>())
        {
            if (!string.IsNullOrWhiteSpace(text.text))
            {
                sb.AppendLine("text " + text.gameObject.name + ": " + text.text.Replace("\n", " / "));
            }
        }

        foreach (Button button in Object.FindObjectsOfType<Button>())
        {
            sb.AppendLine("button " + button.gameObject.name + (button.interactable ? string.Empty : " (disabled)"));
        }

        return sb.ToString();
    }
}
