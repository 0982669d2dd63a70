/*
 * Base MonoBehaviour for UI scripts. It loads three shared button sound clips into static fields
 * and plays them by sound type. It can also disable every active Button at once, remembering each
 * one's enabled state so a later call can restore it. The clips load in the first Awake, so
 * PlayUISfx called before any BBaseUI has awakened passes null clips.
 */
using UnityEngine;
using UnityEngine.UI;

public class BBaseUI : MonoBehaviour
{
    //private fields
    private static AudioClip buttonFwd;
    private static AudioClip buttonBkwd;
    private static AudioClip buttonBig;

    /// <summary>
    /// Not read.
    /// </summary>
    private bool skippedFirstOnSelect;

    //private static fields
    private static UnityEngine.UI.Button[] allButtons;
    private static bool[] states;

    //unity functions
    protected virtual void Awake()
    {
        if (buttonFwd == null)
        {
            buttonFwd = Resources.Load<AudioClip>("Audio/button_forward");
        }

        if (buttonBkwd == null)
        {
            buttonBkwd = Resources.Load<AudioClip>("Audio/button_backward");
        }
        
        if (buttonBig == null)
        {
            buttonBig = Resources.Load<AudioClip>("Audio/button_big");
        }
    }

    protected virtual void Start()
    {
        
    }

    //public methods
    public static void PlayUISfx(CFUISfx _type, float _volume = 0.6f)
    {
        switch (_type)
        {
            case CFUISfx.None:
                break;
            case CFUISfx.ButtonForward:
                BAudioManager.Instance.CreateAndPlayAudio(buttonFwd);
                break;
            case CFUISfx.ButtonBackward:
                BAudioManager.Instance.CreateAndPlayAudio(buttonBkwd);
                break;
            case CFUISfx.ButtonBigSound:
                BAudioManager.Instance.CreateAndPlayAudio(buttonBig, false, _volume);
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    public static void DisableAllButtons()
    {
        // Restoring first keeps a second call from recording already-disabled buttons as their
        // original state, which would leave them disabled after EnableAllButtons.
        if (allButtons != null)
        {
            EnableAllButtons();
        }
        
        // FindObjectsOfType returns only active objects, so buttons on inactive objects are
        // neither recorded nor restored.
        allButtons = FindObjectsOfType<UnityEngine.UI.Button>();
        states = new bool[allButtons.Length];

        for (int i = 0; i < allButtons.Length; i++)
        {
            states[i] = allButtons[i].enabled;
            allButtons[i].enabled = false;
        }
    }

    public static void EnableAllButtons()
    {
        // Does nothing when no state is stored. Clearing the arrays after restoring makes a
        // repeated call do nothing.
        if (allButtons != null)
        {
            for (int i = 0; i < states.Length; i++)
            {
                allButtons[i].enabled = states[i];
            }
        
            allButtons = null;
            states = null;            
        }
    }
}
