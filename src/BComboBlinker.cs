using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Makes a GameObject blink: every blinkInterval seconds the renderers that were on are switched off
/// and back on, and its Spine skeletons are dimmed and restored to white. It stops after the given duration (-1 =
/// until Stop) and then shows the object again and removes itself.
/// It is added to the player at runtime (combo mode).
/// </summary>
public class BComboBlinker : MonoBehaviour
{
    private const float blinkInterval = 0.1f;
    private static readonly Color dimmed = new Color(1f, 1f, 1f, 0.35f);

    [SerializeField] private float duration = -1f;
    private float elapsed;
    private float sinceToggle;
    private bool shown = true;
    private readonly List<Renderer> hiddenRenderers = new List<Renderer>();

    /// <summary>
    /// Adds a blinker to _target and returns it. A negative _duration blinks until Stop.
    /// </summary>
    public static BComboBlinker AddBlinkForDuration(GameObject _target, float _duration)
    {
        BComboBlinker blinker = _target.AddComponent<BComboBlinker>();
        blinker.duration = _duration;
        return blinker;
    }

    /// <summary>
    /// Stops blinking, leaves the object visible and removes this component.
    /// </summary>
    public void Stop()
    {
        setShown(true);
        enabled = false;
        Destroy(this);
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        if (duration >= 0f && elapsed >= duration)
        {
            Stop();
            return;
        }

        sinceToggle += Time.deltaTime;
        if (sinceToggle >= blinkInterval)
        {
            sinceToggle = 0f;
            setShown(!shown);
        }
    }

    private void OnDisable()
    {
        setShown(true);
    }

    private void setShown(bool _shown)
    {
        shown = _shown;

        if (_shown)
        {
            // Only the renderers this blinker switched off are switched back on.
            foreach (Renderer rend in hiddenRenderers)
            {
                if (rend != null)
                {
                    rend.enabled = true;
                }
            }

            hiddenRenderers.Clear();
        }
        else
        {
            foreach (Renderer rend in GetComponentsInChildren<Renderer>())
            {
                if (rend.enabled)
                {
                    rend.enabled = false;
                    hiddenRenderers.Add(rend);
                }
            }
        }

        foreach (SkeletonRenderer skeletonRenderer in GetComponentsInChildren<SkeletonRenderer>())
        {
            if (skeletonRenderer.skeleton != null)
            {
                skeletonRenderer.skeleton.SetColor(_shown ? Color.white : dimmed);
            }
        }
    }
}
