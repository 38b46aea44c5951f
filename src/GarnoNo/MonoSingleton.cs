namespace GarnoNo
{
	/// <summary>
	/// One live instance of T, registered in Awake or, when a subclass has its own Awake, found among
	/// the live objects on first use. Init runs once, when the instance registers.
	/// </summary>
	public class MonoSingleton<T> : RGMonoBehaviour where T : MonoSingleton<T>
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					var found = FindObjectOfType<T>();
					if (found != null)
					{
						found.Register();
					}
				}
				return instance;
			}
		}

		public virtual void Init()
		{
		}

		private void Awake()
		{
			if (instance == null)
			{
				Register();
			}
		}

		private void Register()
		{
			instance = (T)this;
			Init();
		}
	}
}
