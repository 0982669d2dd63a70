using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns the on-screen gameplay buttons. InvisbleButtons (spelled as the callers use it) is the
/// saved "invisible buttons" option; when it is set the buttons are drawn at 10% alpha.
/// SaveLoadManager saves it.
/// </summary>
public class BTouchInputManager : MonoBehaviour
{
    private const float invisibleAlpha = 0.1f;

    public static bool InvisbleButtons;

    public static BTouchInputManager Instance { get; private set; }

    [SerializeField] private Graphic[] buttonGraphics;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        SetButtonVisibility();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Applies InvisbleButtons to the buttons' alpha.
    /// </summary>
    public void SetButtonVisibility()
    {
        if (buttonGraphics == null)
        {
            return;
        }

        float alpha = InvisbleButtons ? invisibleAlpha : 1f;
        foreach (Graphic graphic in buttonGraphics)
        {
            if (graphic != null)
            {
                Color color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
        }
    }
}
