/*
 * Start bobs the object 0.2 units down and back with a looping ping-pong iTween. HideText fades
 * the image's alpha to zero over 0.2 seconds, applying each step through OnColorUpdated.
 */
using System.Collections;
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class Logo : RGMonoBehaviour {

	public Image sprite;
	
	private void Start()
	{
		Hashtable myTween = new Hashtable();

		myTween.Add("y", transform.position.y - 0.2f);
		myTween.Add("time", 3f);
		myTween.Add("looptype", "pingPong");
		myTween.Add("easetype", iTween.EaseType.easeInOutQuad);
		
		iTween.MoveTo(gameObject, myTween);
	}

	public void HideText() {
		Hashtable myTween = new Hashtable();
		myTween.Add("from", sprite.color);
		myTween.Add("to", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0));
		myTween.Add("time", 0.2f);
		myTween.Add("onupdate", "OnColorUpdated");
		myTween.Add("oncomplete", "OnColorCompleted");

		iTween.ValueTo(gameObject, myTween);
	}

	private void OnColorUpdated(Color color) {
		sprite.color = color;
	}
}
