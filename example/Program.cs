using System.IO;
using GarnoNo;
using UnityEngine;

/// <summary>
/// The engine's part: builds the main scene and runs its frames for a few seconds, with a short
/// drag of the joystick and a tap on Collect when the offline earnings popup offers it.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Application.persistentDataPath = Directory.GetCurrentDirectory();
		var scene = new MainScene();
		EngineLoop.Run( 2.5f );

		var collect = MainScene.FindButton( scene.Popups, "Collect" );
		if (collect != null && collect.interactable)
		{
			EngineLoop.Click( collect );
		}

		var start = scene.Joystick.transform.position + new Vector3( 300, 500, 0 );
		EngineLoop.Mouse( true, start );
		EngineLoop.Run( .2f );
		EngineLoop.Mouse( true, start + new Vector3( 30, 40, 0 ) );
		EngineLoop.Run( .2f );
		Debug.Log( string.Format( "Joystick: {0:F2}, {1:F2}", scene.Joystick.Horizontal, scene.Joystick.Vertical ) );
		EngineLoop.Mouse( false, start );
		EngineLoop.Run( 2f );

		Debug.Log( "Rubies: " + MonoSingleton<GameManager>.Instance.Rubies );
		EngineLoop.Quit();
	}
}
