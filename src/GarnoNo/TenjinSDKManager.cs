using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Holds the Tenjin attribution instance for this app's API key.
    /// </summary>
    public class TenjinSDKManager : MonoSingleton<TenjinSDKManager>
    {
        [SerializeField]
        private string apiKey;

        public BaseTenjin BaseTenjin { get; private set; }

        public override void Init()
        {
            BaseTenjin = Tenjin.getInstance(apiKey);
        }
    }
}
