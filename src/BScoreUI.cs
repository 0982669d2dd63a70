/*
 * Counts a TextMeshPro label up to the current or best score, picked by the bestScore flag, by
 * subscribing to the matching PlayerManager event and raising the shown value by 10 each frame.
 * While BComboMeter reports a combo it cycles the text through random colors and pulses its scale,
 * resetting both when the combo ends.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;

public class BScoreUI : MonoBehaviour
{
    private int target;
    /// <summary>
    /// Value currently shown; Update steps it toward target.
    /// </summary>
    private int current = -1;

    [SerializeField]
    private bool bestScore = false;

    private TextMeshProUGUI scoreText;

    private Color[] colorsToUse = { Color.cyan, Color.green, Color.magenta, Color.yellow, Color.red, Color.blue };
    private Tweener pulseTween;
    private bool doingComboEffects = false;

    private void Awake()
    {
        scoreText = GetComponent<TextMeshProUGUI>();
    }

    private IEnumerator Start()
    {
        // Wait for Awake to finish
        yield return null;

        if (bestScore)
        {
            PlayerManager.HandleBestScoreChange += OnScoreChange;

            // Starting one below the stored score lets OnScoreChange accept it, so the first
            // Update writes the text at once: best - 1 plus 10 overshoots and is clamped to best.
            current = (int)(PlayerManager.BestScore - 1);
            OnScoreChange(current, (int)PlayerManager.BestScore);
        }
        else
        {
            PlayerManager.HandleScoreChange += OnScoreChange;
            
            current = (int)(PlayerManager.CurrentScore - 1);
            OnScoreChange(current, (int)PlayerManager.CurrentScore);
        }
    }

    private void OnDestroy()
    {
        if (bestScore)
        {
            PlayerManager.HandleBestScoreChange -= OnScoreChange;
        }
        else
        {
            PlayerManager.HandleScoreChange -= OnScoreChange;
        }
    }

    private void Update()
    {
        // E.g. from 0 to 35 the label reads 10, 20, 30, then 35 on consecutive frames.
        if (current < target)
        {
            current += 10;
            if (current > target)
            {
                current = target;
            }

            if (bestScore)
            {
                scoreText.text = string.Format("Best: {0}", current.ToString("n0"));
            }
            else
            {
                scoreText.text = current.ToString("n0");
            }
        }

        if (!doingComboEffects && BComboMeter.InCombo)
        {
            doingComboEffects = true;
            colorShift();
            startPulseTween();
        }
    }

    /// <summary>
    /// Decreases are ignored, so target only moves up and a lower score leaves the label where it
    /// is.
    /// </summary>
    private void OnScoreChange(int _from, int _to)
    {
        if (_from < _to)
        {
            target = _to;
        }
    }

    private void colorShift()
    {
        // Picks a new random color every 0.1 s while the combo lasts; once it ends the text snaps
        // back to white and the pulse stops.
        scoreText.DOColor(Utilities.RandomElement(colorsToUse), 0.1f).OnComplete(delegate ()
        {
            if (BComboMeter.InCombo)
            {
                colorShift();
            }
            else
            {
                doingComboEffects = false;
                scoreText.DOColor(Color.white, 0f).Complete();
                stopPulseTween();
            }
        });
    }

    private void startPulseTween()
    {
        stopPulseTween();
        pulseTween = scoreText.transform.DOScale(1.1f, 0.36585f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }

    private void stopPulseTween()
    {
        if (pulseTween != null)
        {
            pulseTween.Kill(false);
            pulseTween = null;
            scoreText.transform.localScale = Vector3.one;
        }
    }

    private struct FromToScore
    {
        public readonly int From;
        public readonly int To;

        public FromToScore(int _from, int _to)
        {
            From = _from;
            To = _to;
        }

        public override int GetHashCode()
        {
            // Hashes both fields together through Vector2's hash.
            return new Vector2(From, To).GetHashCode();
        }
    }
}
