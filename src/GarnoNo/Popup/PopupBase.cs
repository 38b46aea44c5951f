/*
 * Base popup that can close at once or after a delay. Closing raises OnClose, returns pooled
 * children to the pooler, then destroys the popup.
 */
namespace GarnoNo.Popup
{
	using System.Collections;
	using UnityEngine;
	using UnityEngine.Events;

	public class PopupBase : RGMonoBehaviour
	{
		public UnityAction<PopupBase> OnClose;

		public bool ShowBackground = true;

		public virtual void Close( float delay = 0 )
		{
			if (delay > 0)
			{
				StartCoroutine( DelayedClose( delay ) );
			}
			else
			{
				if (OnClose != null)
				{
					OnClose( this );
				}

				// Pooled children are moved under the pooler first so Destroy does not take them
				// with the popup.
				var pools = transform.GetComponentsInChildren<PoolableObject>();
				foreach (var pool in pools)
				{
					pool.transform.SetParent( ObjectPooler.Instance.transform );
					pool.Deactivate();
				}
				
				gameObject.SetActive(false);
				Destroy( gameObject );
			}
		}

		public virtual void OnPreInit()
		{
			ShowBackground = true;
		}

		private IEnumerator DelayedClose( float delay )
		{
			yield return new WaitForSeconds( delay );
			Close();
		}
	}
}
