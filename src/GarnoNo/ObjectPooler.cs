namespace GarnoNo
{
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	/// <summary>
	/// Hands out pooled copies of its templates; returned pieces are parked under its transform.
	/// </summary>
	public class ObjectPooler : MonoSingleton<ObjectPooler>
	{
		[SerializeField] private List<PoolableObject> templates;
		private readonly List<PoolableObject> pooled = new List<PoolableObject>();

		/// <summary>
		/// An inactive pooled T, else a new copy of T's template; active and after Init().
		/// </summary>
		public T GetPooledObject<T>() where T : PoolableObject
		{
			pooled.RemoveAll( p => p == null );
			var item = pooled.OfType<T>().FirstOrDefault( p => !p.gameObject.activeSelf );
			if (item == null)
			{
				item = (T)Instantiate( templates.OfType<T>().First() );
				pooled.Add( item );
			}
			item.gameObject.SetActive( true );
			item.Init();
			return item;
		}
	}
}
