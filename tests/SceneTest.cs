using System;
using System.IO;
using System.Linq;
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// Each test starts from an empty engine and empty PlayerPrefs, then loads MainScene.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected SceneTest()
	{
		EngineLoop.Reset();
		Application.persistentDataPath = Path.Combine( Path.GetTempPath(), "cargame-tests" );
		Application.platform = RuntimePlatform.Android;
		PlayerPrefs.DeleteAll();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	/// <summary>The player was last seen that many seconds ago.</summary>
	protected static void AwayFor( double seconds )
	{
		PlayerPrefs.SetString( "Timestamp", DateTime.UtcNow.AddSeconds( -seconds ).ToFileTimeUtc().ToString() );
	}

	protected static ulong Rubies { get { return MonoSingleton<GameManager>.Instance.Rubies; } }

	protected static void Click( Component under, string name )
	{
		var button = MainScene.FindButton( under, name );
		Assert.NotNull( button );
		EngineLoop.Click( button );
	}

	/// <summary>A direct child, active or not.</summary>
	protected static GameObject Child( Component parent, string name )
	{
		return Enumerable.Range( 0, parent.transform.childCount ).Select( parent.transform.GetChild ).First( t => t.name == name ).gameObject;
	}

	protected static MarketCarItem Tile( MainScene scene, string key )
	{
		return scene.MarketContent.GetComponentsInChildren<MarketCarItem>().First( t => t.itemDetail.Key == key );
	}
}
