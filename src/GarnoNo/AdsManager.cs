using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Starts the ad SDK and shows rewarded videos of one ad unit. Results arrive through
    /// MoPubManager's events.
    /// </summary>
    public class AdsManager : MonoSingleton<AdsManager>
    {
        [SerializeField]
        private string rewardedAdUnitId;

        public void InitializeSdk()
        {
            MoPub.InitializeSdk(rewardedAdUnitId);
        }

        public void ShowRewarded()
        {
            MoPub.ShowRewardedVideo(rewardedAdUnitId);
        }
    }
}
