/*
 * Variant of the offline-earnings popup with its own count-up routine. Init stores the amount,
 * locks the collect button and counts the shown number up from zero to it over AnimTime.
 */
using System.Collections;
using GarnoNo;

public class PopupIdleOfflineEarnings : PopupOfflineEarnings
{
    public override void Init( ulong rubyAmount )
    {
        rubyGained = rubyAmount;
        collectButton.interactable = false;
        StartCoroutine( ShowRoutine() );
    }

    private IEnumerator ShowRoutine()
    {
        float animTime = AnimTime;
        ulong startValue = 0;
        ulong endValue = rubyGained;

        float timer = 0;
        while (timer <= animTime)
        {
            float t = timer / animTime;
            // Lerps in ulong, so amounts above int range count up correctly.
            var result = Helper.Lerp(startValue,endValue,t);
            if (WillAbbrivate)
            {
                amountText.text = result.AbbrivateNum();
            }
            else
            {
                amountText.text = result.ToString();
            }

            timer += GarnoNo.TimeManager.DeltaTime;
            yield return null;
        }

        // The loop usually exits before t reaches 1, so the exact amount is written once more
        // before collect is unlocked and the ShowRoutineFinished hook is called.
        if (WillAbbrivate)
        {
            amountText.text = endValue.AbbrivateNum();
        }
        else
        {
            amountText.text = endValue.ToString();
        }

        collectButton.interactable = true;
        ShowRoutineFinished();
    }
}
