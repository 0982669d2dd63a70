using DG.Tweening;
using UnityEngine;

/// <summary>
/// Screen shake on the camera. A shake moves the object by a random offset within the strength on
/// x and y, fading to nothing over the duration. The offset is added to and removed from
/// localPosition step by step, so other scripts may move the camera during a shake. A new shake
/// replaces a running one.
/// It is a scene singleton.
/// </summary>
public class BCameraShake : MonoBehaviour
{
    private static readonly Vector3 mediumStrength = new Vector3(0.25f, 0.25f, 0f);
    private const float mediumDuration = 0.2f;

    public static BCameraShake Instance { get; private set; }

    private Tween shakeTween;
    private Vector3 currentOffset = Vector3.zero;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (shakeTween != null)
        {
            shakeTween.Kill();
            shakeTween = null;
        }

        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Shakes up to _strength (per axis, x and y) for _duration seconds.
    /// </summary>
    public void CustomShake(Vector3 _strength, float _duration)
    {
        stopShake();

        float progress = 0f;
        shakeTween = DOTween.To(() => progress, _p =>
        {
            progress = _p;
            float falloff = 1f - progress;
            // The game is 2D, so only x and y are shaken.
            applyOffset(new Vector3(
                Random.Range(-1f, 1f) * _strength.x * falloff,
                Random.Range(-1f, 1f) * _strength.y * falloff,
                0f));
        }, 1f, _duration).SetEase(Ease.Linear).OnComplete(() =>
        {
            shakeTween = null;
            applyOffset(Vector3.zero);
        });
    }

    /// <summary>
    /// Preset shake (a dash stopped by a hit).
    /// </summary>
    public void MediumShake()
    {
        CustomShake(mediumStrength, mediumDuration);
    }

    private void stopShake()
    {
        if (shakeTween != null)
        {
            Tween running = shakeTween;
            shakeTween = null;
            running.Kill();
        }

        applyOffset(Vector3.zero);
    }

    private void applyOffset(Vector3 _offset)
    {
        transform.localPosition = transform.localPosition + (_offset - currentOffset);
        currentOffset = _offset;
    }
}
