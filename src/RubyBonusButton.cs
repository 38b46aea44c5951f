/*
 * Fires the Shake trigger on the Animator of its own object.
 */
using UnityEngine;

public class RubyBonusButton : MonoBehaviour
{
	public void Shake()
	{
		GetComponent<Animator>().SetTrigger( "Shake" );
	}
}
