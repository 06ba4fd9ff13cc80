/*
 * Shows a violation message and charges a fixed fine. RaiseEvent pops the message in with a
 * DOTween scale, takes 50 soft currency without going below zero, and schedules RemoveMessage to
 * fade the message out after five seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ViolationManager : MonoBehaviour {

	public static ViolationManager instance;
	
	public enum ViolationType {
        None,
		Accident,
		RedLight
	}

	public Text messageText;

	public float AccidentPenalty = 0;

	void Awake() {
		instance = this;
		messageText.gameObject.SetActive( false );
	}

	public void RaiseEvent( ViolationType type ) {		
		// Cancels a pending fade, so a repeat violation keeps the message up for a full five
		// seconds.
		CancelInvoke();
		messageText.gameObject.transform.localScale = new Vector3( 0.1f, 0.1f, 0.1f );
		messageText.gameObject.transform.DOScale( 1, 0.75f );
		messageText.gameObject.SetActive( true );
		// The clamp keeps the balance at zero or above, so a balance of 30 ends at 0.
		Account.instance.SoftCurrency = Mathf.RoundToInt( Mathf.Clamp( Account.instance.SoftCurrency - 50, 0, float.PositiveInfinity ) );
		Invoke( "RemoveMessage", 5.0f );
	}

	void RemoveMessage() {
		FadeManager.instance.DoFade( messageText.gameObject.GetComponent<CanvasGroup>(), null, null );
	}
}
