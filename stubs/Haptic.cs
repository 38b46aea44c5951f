// Stand-in for the iOS haptic feedback plugin (GarnoNo.Haptic.iOSHapticFeedback): a device, so a
// trigger is only logged.
using UnityEngine;

namespace GarnoNo.Haptic
{
    public class iOSHapticFeedback
    {
        public enum iOSFeedbackType { ImpactLight, ImpactMedium, ImpactHeavy }

        public static iOSHapticFeedback Instance { get; } = new iOSHapticFeedback();

        public void Trigger(iOSFeedbackType type)
        {
            Debug.Log("Haptic: " + type);
        }
    }
}
