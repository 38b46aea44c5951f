// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and TextMesh Pro's text
// (TMPro): components that keep state only; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>( T0 arg0 );

	[Serializable]
	public class UnityEvent
	{
		private List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener( UnityAction call ) { listeners.Add( call ); }

		public void Invoke()
		{
			foreach (var call in listeners.ToArray()) call();
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		/// <summary>
		/// This is a plain field here, so values outside 0..1 are kept, unlike Unity, whose setter
		/// clamps them.
		/// </summary>
		public float fillAmount = 1;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Button : Behaviour
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class ScrollRect : Behaviour
	{
		public float horizontalNormalizedPosition;
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text = "";
	}
}
