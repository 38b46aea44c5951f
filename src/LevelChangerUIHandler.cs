/*
 * Tweens the orthographic size of a serialized camera with iTween. TransitionStart zooms out to
 * 10.5, TransitionEnd returns to 8.5, and AnimateToZoom goes to any size over 2 seconds. iTween
 * reports every step by name to OnCameraSizeUpdate, which writes the camera size. TransitionStart
 * also posts a Perfect throw comment and updates the fever values.
 */
using System.Collections;
using GarnoNo;
using UnityEngine;

public class LevelChangerUIHandler : GarnoNo.RGMonoBehaviour 
{
	[SerializeField] private Camera currentCamera;

	public void TransitionStart() 
	{
		if (currentCamera == null) 
		{
			return;
		}

		// Stopping first keeps two ValueTo tweens from writing the size at the same time.
		iTween.Stop(gameObject);

		iTween.ValueTo(gameObject, new System.Collections.Hashtable()
		{
			{ "from", currentCamera.orthographicSize },
			{ "to", 10.5f },
			{ "time", 1f },
			{ "easetype", iTween.EaseType.easeOutSine },
			{ "onUpdate", "OnCameraSizeUpdate" }
		});

        if (GarnoNo.MonoSingleton<ThrowCommentHandler>.Instance)
        {
            GarnoNo.MonoSingleton<ThrowCommentHandler>.Instance.CommentThrow(ThrowComment.Perfect, string.Empty);
        }
        GarnoNo.MonoSingleton<GameManager>.Instance.UpdateFeverValues();

	}

	public void TransitionEnd() 
	{
		if (currentCamera == null) 
		{
			return;
		}

		iTween.Stop(gameObject);

		iTween.ValueTo(gameObject, new System.Collections.Hashtable()
		{
			{ "from", currentCamera.orthographicSize },
			{ "to", 8.5f },
			{ "time", 1f },
			{ "easetype", iTween.EaseType.easeInSine },
			{ "onUpdate", "OnCameraSizeUpdate" }
		});
	}

	public void AnimateToZoom(float size)
	{
		if (currentCamera == null) 
		{
			return;
		}
		
		iTween.Stop(gameObject);

		iTween.ValueTo(gameObject, new System.Collections.Hashtable()
		{
			{ "from", currentCamera.orthographicSize },
			{ "to", size},
			{ "time", 2f },
			{ "easetype", iTween.EaseType.easeOutSine },
			{ "onUpdate", "OnCameraSizeUpdate" }
		});
	}

	/// <summary>
	/// Invoked by name through the onUpdate key, so the method name must match that string.
	/// </summary>
	private void OnCameraSizeUpdate(float size) 
	{
		if (currentCamera == null) 
		{
			return;
		}

		currentCamera.orthographicSize = size;
	}
}
