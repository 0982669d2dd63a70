/*
 * Shop screen. Start shows the coin count, fades the screen in and plays the shop music. Continue
 * goes to gameplay and Back goes to the title screen, each with its own button sound.
 */
using UnityEngine;

public class BUpgradeOverlay : BBaseOverlay
{
    [SerializeField] private TMPro.TextMeshProUGUI goldCount;
	[SerializeField] private AudioClip             shopMusic;

	
	protected override void Awake()
	{
		base.Awake();
    }

	protected override void Start()
	{
        base.Start();

        goldCount.text = PlayerManager.CoinCount.ToString();

        BScreenFade.StartFadeToClear(tweenTime, true, null, tweenDelayTime);
        
		BAudioManager.Instance.PlayMusic(shopMusic, null, 0, 1, 0);
    }

	public void Continue()
	{
		PlayUISfx(CFUISfx.ButtonBigSound, 0.6f);
        GoToGameplay();
    }

    public void Back()
    {
		PlayUISfx(CFUISfx.ButtonBackward, 0.6f);
        GoToTitle();
    }

	protected override void onEscape()
	{
        Debug.Log(("null: " + BUpgradeConfirmOverlay.Instance) != null);

        Debug.Log("active: " + (BUpgradeConfirmOverlay.Instance != null && BUpgradeConfirmOverlay.Instance.gameObject.activeInHierarchy));

        // While the confirm overlay is open, Escape doesn't leave this screen. It only calls
        // setCanCallEscapeTrue, and the overlay's own escape handling can close the dialog.
        if (BUpgradeConfirmOverlay.Instance != null && BUpgradeConfirmOverlay.Instance.gameObject.activeInHierarchy)
        {
			setCanCallEscapeTrue();
		}
		else
		{
            // With no dialog open, Escape returns to the title.
            GoToTitle();
		}
	}
}
