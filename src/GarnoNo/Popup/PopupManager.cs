/*
 * Shows popups under one parent with a short scale-up tween and keeps a list of the open ones. The
 * background chosen by bgType appears with the first popup that wants it and hides once no open
 * popup wants one. Show registers the popup and its close handler, then a coroutine activates and
 * animates it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo.Popup
{

	public class PopupManager : MonoSingleton<PopupManager>
	{
		[SerializeField] private Transform parent;
		[SerializeField] private RawImage blurImage;
		[SerializeField] private Image darkBackground;
		public PopupBackgroundType bgType;
		private List<PopupBase> activePopups;

		private void Start()
		{
		}

		private void Awake()
		{
			activePopups = new List<PopupBase>();
		}

		public void Show( PopupBase popup, float delay = 0 )
		{
			activePopups.Add( popup );
			popup.OnClose += (sender =>
			{
				activePopups.Remove( sender );
				if (activePopups.Where( p => p.ShowBackground ).Count() == 0)
				{
					switch (bgType)
					{
						case PopupBackgroundType.None:
							break;
						case PopupBackgroundType.WithBlur:
							blurImage.gameObject.SetActive( false );
							break;
						case PopupBackgroundType.WithDarkBG:
							darkBackground.gameObject.SetActive( false );
							break;
					}
				}
			});
			StartCoroutine( StartAnimation( popup, delay ) );
		}

		private IEnumerator StartAnimation( PopupBase popup, float delay )
		{
			if (delay > 0)
			{
				yield return new WaitForSeconds( delay );
			}

			popup.gameObject.SetActive( true );

			popup.transform.SetParent( parent, false );
			popup.transform.localPosition = Vector3.zero;
			// Starting at 0.001 scale, easeOutBack grows the popup to full size in 0.25 s with a
			// slight overshoot.
			popup.transform.localScale = new Vector3( .001f, .001f, .001f );
			// OnPreInit runs before the ShowBackground check, so a subclass override can opt out
			// of the background.
			popup.OnPreInit();
			float animationDuration = .25f;
			iTween.Stop( popup.gameObject );
			iTween.ScaleTo
			(
				popup.gameObject,
				iTween.Hash
				(
					"scale", Vector3.one,
					"time", animationDuration,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutBack
				)
			);

			if (popup.ShowBackground)
			{
				switch (bgType)
				{
					case PopupBackgroundType.None:
						break;
					case PopupBackgroundType.WithBlur:
						ShowBlur( animationDuration );
						break;
					case PopupBackgroundType.WithDarkBG:
						ShowDarkBackground( animationDuration );
						break;
				}
			}
		}

		private void ShowDarkBackground( float duration )
		{
			// Returns early when the background is already shown, so stacking popups does not
			// restart the fade.
			if (darkBackground.gameObject.activeInHierarchy)
			{
				return;
			}

			// Stops earlier tweens on the manager so two background fades don't drive the colour
			// at once.
			iTween.Stop( gameObject );
			darkBackground.gameObject.SetActive( true );
			darkBackground.color = darkBackground.color.ChangeAlpha( 0 );
			iTween.ValueTo
			(
				gameObject,
				iTween.Hash
				(
					"from", 0f,
					"time", duration,
					"to", .8f,
					"onupdate", "OnBackgroundColorUpdate"
				)
			);
		}

		/// <summary>
		/// iTween calls this by name through onupdate, so renaming it breaks the fade. Values run
		/// from 0 to 0.8 alpha.
		/// </summary>
		void OnBackgroundColorUpdate( float val )
		{
			darkBackground.color = darkBackground.color.ChangeAlpha( val );
		}

		private void ShowBlur( float duration )
		{
			if (blurImage.gameObject.activeInHierarchy)
			{
				return;
			}

			iTween.Stop( gameObject );
			blurImage.gameObject.SetActive( true );
			blurImage.color = blurImage.color.ChangeAlpha( 0 );
			iTween.ValueTo
			(
				gameObject,
				iTween.Hash
				(
					"from", blurImage.color,
					"time", duration,
					"to", new Color( .7f, .7f, .7f, 1f ),
					"onupdate", "OnBlurColorUpdate"
				)
			);
		}

		void OnBlurColorUpdate( Color value )
		{
			blurImage.color = value;
		}
	}
}
