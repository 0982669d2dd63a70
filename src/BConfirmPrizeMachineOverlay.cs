/*
 * Shows a confirmation popup for spending 200 coins on the prize machine and wires its buttons to
 * callbacks from the caller; Escape acts as Cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using DG.Tweening;

public class BConfirmPrizeMachineOverlay : BBaseOverlay {

	[SerializeField]
	private Button confirm;
	[SerializeField]
	private Button cancel;
	[SerializeField]
	private TextMeshProUGUI costText;

	protected override void onEscape () {
		if (cancel.onClick != null) {
			cancel.onClick.Invoke ( );
		}
	}

	public static void SpawnConfirm( Action _onConfirm, Action _onCancel )
	{
		// With fewer than 200 coins no popup appears and neither callback runs.
		if( PlayerManager.CoinCount < 200u )
		{
			return;
		}


		GameObject confirmPrefab = Resources.Load<GameObject>( "Prefabs/UI/ConfirmPrizeMachineOverlay" );
		BConfirmPrizeMachineOverlay overlay = Instantiate( confirmPrefab ).GetComponent<BConfirmPrizeMachineOverlay>( );
		overlay.costText.text = string.Format( "{0}    ?", 200 );
		overlay.gameObject.SetActive( true );
		overlay.animateInScale( );

		overlay.confirm.gameObject.SetActive(true);
		overlay.confirm.onClick.AddListener(() => {
			if( _onConfirm != null )
			{
				_onConfirm(  );
			}
			overlay.animateOutScale().OnComplete(()=>{Destroy(overlay.gameObject);});
			// Both listeners are removed after the first click, so clicks during the closing
			// animation don't run the callbacks again.
			overlay.confirm.onClick.RemoveAllListeners();
			overlay.cancel.onClick.RemoveAllListeners();
		});
		overlay.cancel.onClick.AddListener(() => {
			if( _onCancel != null )
			{
				_onCancel(  );
			}
			overlay.animateOutScale().OnComplete(()=>{Destroy(overlay.gameObject);});
			overlay.confirm.onClick.RemoveAllListeners();
			overlay.cancel.onClick.RemoveAllListeners();
		});
	}
}
