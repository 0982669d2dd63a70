/*
 * Swaps the sprite on one UI Image between a pressed and an unpressed sprite, through two public
 * methods that button events can call.
 */
using UnityEngine;
using UnityEngine.UI;

public class BButtonSpriteState : MonoBehaviour
{
	[SerializeField]
	private Image buttonImage;
	[SerializeField]
	private Sprite pressedSprite;
	[SerializeField]
	private Sprite unpressedSprite;


	public void SwitchToPressedState ()
	{
		switchState (true);
	}
	public void SwitchToUnpressedState ()
	{
		switchState (false);
	}
	private void switchState (bool _pressed) {
		buttonImage.sprite = _pressed ? pressedSprite : unpressedSprite;
	}
}
