namespace GarnoNo
{
	using UnityEngine;

	/// <summary>
	/// An object that ObjectPooler hands out and takes back.
	/// </summary>
	public abstract class PoolableObject : RGMonoBehaviour
	{
		private Rigidbody2D _rigidbody2d;
		public Rigidbody2D rigidbody2d { get { return _rigidbody2d ?? (_rigidbody2d = GetComponent<Rigidbody2D>()); } }

		public abstract void Init();

		public abstract void CleanUp();

		/// <summary>
		/// Cleans up and deactivates, so the pool can hand the object out again.
		/// </summary>
		public void Deactivate()
		{
			CleanUp();
			if (rigidbody2d != null)
			{
				rigidbody2d.velocity = Vector2.zero;
				rigidbody2d.angularVelocity = 0;
			}
			gameObject.SetActive( false );
		}
	}
}
