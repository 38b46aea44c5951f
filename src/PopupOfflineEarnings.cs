/*
 * Popup that counts the offline-earnings amount up from zero, then enables collect. Collect raises
 * OnButtonTap and closes, optionally after a burst of falling ruby pieces. The double button only
 * hands the popup to its listener. Resuming the app with OnKillPopup set fires it and closes.
 * UIRubyPiece is the pooled, physics-driven piece used in the burst.
 */
using GarnoNo.Haptic;
using System;
using System.Collections;
using GarnoNo;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupOfflineEarnings : PopupBase
{
	[SerializeField] protected GameObject content;
	public ulong rubyGained { get; protected set; }
	[SerializeField] protected TextMeshProUGUI amountText;
	[SerializeField] protected Button collectButton;
	[SerializeField] protected Button collectDoubleButton;
	public UnityAction OnButtonTap;
	public UnityAction OnKillPopup;
	public UnityAction<PopupBase> OnDoubleButtonTap;
	public bool WillSpawnRubies = false;
	public bool WillAbbrivate = false;
	public float AnimTime = 1;

	public virtual void Init( ulong rubyAmount )
	{
		rubyGained = rubyAmount;
		// Collect stays disabled until the count-up ends, so the button cannot be pressed
		// mid-animation.
		collectButton.interactable = false;
		StartCoroutine( ShowRoutine() );
	}

	private IEnumerator ShowRoutine()
	{
		float animTime = AnimTime;
		ulong startValue = 0;
		ulong endValue = rubyGained;

		float timer = 0;
		// With AnimTime below zero the loop is skipped and the final value shows at once.
		while (timer <= animTime)
		{
			float t = timer / animTime;
			var result = Helper.Lerp( startValue, endValue, t );
			if (WillAbbrivate)
			{
				amountText.text = result.AbbrivateNum();
			}
			else
			{
				amountText.text = result.ToString();
			}

			timer += GarnoNo.TimeManager.DeltaTime;
			yield return null;
		}

		if (WillAbbrivate)
		{
			amountText.text = endValue.AbbrivateNum();
		}
		else
		{
			amountText.text = endValue.ToString();
		}

		collectButton.interactable = true;
		ShowRoutineFinished();
	}

	public void OnCollectButtonTap()
	{
		iOSHapticFeedback.Instance.Trigger( iOSHapticFeedback.iOSFeedbackType.ImpactLight );

		if (OnButtonTap != null)
		{
			OnButtonTap();
		}

		if (WillSpawnRubies)
		{
			content.SetActive( false );
			SpawnRubies();
		}

		// With rubies, the close waits one second so the pieces can fall. They are parented beside
		// the popup, not under it, so destroying the popup leaves them.
		Close( WillSpawnRubies ? 1 : 0 );
	}

	public void OnCollectDoubleButtonTap()
	{
		if (OnDoubleButtonTap != null)
		{
			// This does not close the popup; the listener receives the popup itself.
			OnDoubleButtonTap( this );
		}
	}

	public void SpawnRubies()
	{
		// The int overload of Range excludes its maximum, giving 40 to 49 pieces.
		int count = UnityEngine.Random.Range( 40, 50 );
		for (int i = 0; i < count; i++)
		{
			var piece = ObjectPooler.Instance.GetPooledObject<UIRubyPiece>();
			piece.transform.SetParent( transform.parent );
			piece.StartAnimation();
		}
	}

	protected virtual void ShowRoutineFinished()
	{
		
	}

	private void OnApplicationPause( bool pause )
	{
		// Fires only on resume, when pause is false; OfflineEarningsHandler hooks OnKillPopup to
		// its short-term payout.
		if (!pause && OnKillPopup != null)
		{
			OnKillPopup();
			Close();
		}
	}
}

public class UIRubyPiece : PoolableObject
{
	public override void CleanUp()
	{
	}

	public override void Init()
	{
	}

	private void Start()
	{
	}

	private void FixedUpdate()
	{
		// Pieces fall under physics and go back to the pool once they drop below -640 local y.
		if (transform.localPosition.y < -640)
		{
			Deactivate();
		}
	}

	public void StartAnimation()
	{
		transform.localPosition = new Vector3( UnityEngine.Random.Range( -300, 300 ), UnityEngine.Random.Range( -300, 200 ), 0 );
		float scalar = UnityEngine.Random.Range( .5f, 1f );
		transform.localScale = new Vector3( scalar, scalar, 0 );
		transform.rotation = Quaternion.Euler( 0, 0, UnityEngine.Random.Range( -45f, 45f ) );
		// Horizontal force magnitude is 0 to 199, negated when the coin flip gives 0.
		int side = UnityEngine.Random.Range( 0, 200 ) * ((UnityEngine.Random.Range( 0, 2 ) != 1) ? -1 : 1);
		int up = UnityEngine.Random.Range( 50, 600 );
		rigidbody2d.AddForce( new Vector2( side, up ) );
		rigidbody2d.angularVelocity = UnityEngine.Random.Range( -100, 100 );
	}
}
