// Stand-in for Unity's Transform and RectTransform: translation only (position = parent's position +
// localPosition); every transform is a RectTransform whose anchoredPosition is the local x,y.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		[NonSerialized] private Transform parentTransform;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position
		{
			// Adds the parent's position only, so a rotated or scaled parent neither turns nor
			// stretches the child, unlike Unity.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Vector3 localEulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler( value.x, value.y, value.z ); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent( value, true ); }
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild( int index ) { return children[index]; }

		public void SetParent( Transform newParent ) { SetParent( newParent, true ); }

		public void SetParent( Transform newParent, bool worldPositionStays )
		{
			bool was = gameObject.activeInHierarchy;
			var world = position;
			parentTransform?.children.Remove( this );
			parentTransform = newParent;
			newParent?.children.Add( this );
			if (worldPositionStays) position = world;
			if (was != gameObject.activeInHierarchy) GameObject.Activate( gameObject, !was );
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3( value.x, value.y, localPosition.z ); }
		}
	}
}
