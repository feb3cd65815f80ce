using System;
using System.IO;
using Garmerel.Native.Crossplatform;
using GameServer;
using UnityEngine;
using Xunit;
using static TestSupport;

// The start, as the host runs scene 0.
[Collection("Engine")]
public class StartTests : IDisposable
{
	/// <summary>
	/// Fresh folder per instance, so prefs and persistent data never carry over between tests.
	/// </summary>
	private readonly string _dir = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
	private LocalGameServer _server;

	public StartTests()
	{
		EngineLoop.Reset();
		EngineLoop.PersistentDataPath = Path.Combine(_dir, "persistent");
		EngineLoop.PlayerPrefsFile = Path.Combine(_dir, "prefs.json");
		EngineLoop.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "../../../../../StreamingAssets");
		EngineLoop.LogToConsole = false;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		if (_server != null)
		{
			_server.Stop();
		}
		DeleteFolder(_dir);
	}

	private static int RunSceneZero()
	{
		// These are static; clearing them keeps a second run within one test from starting already
		// loaded.
		Main.isLoadingDone = false;
		Main.apiUrl = null;
		Program.CreateSceneZero();
		return Program.RunUntilLoaded();
	}

	[Fact]
	public void LoadsUpToTheHouseEditorAndKeepsThePlayerOnTheNextRun()
	{
		_server = new LocalGameServer(EngineLoop.StreamingAssetsPath);
		Main.initialUrl = _server.Start();

		Assert.Equal(0, RunSceneZero());
		int session = Main.Instance.session.counter;
		EngineLoop.ApplicationPause(true);
		int id = Main.Instance.player.id;
		string uniqueId = SharedPrefs.UniqueId;
		Assert.NotNull(_server.State.FindPlayer(uniqueId));
		Assert.True(Main.Instance.sceneController.isLoadingNow);
		Assert.NotNull(LevelLibrary.Instance.GetItem(1));

		// Engine state resets but the folder and server stay, so the second run must find the same
		// player and one more session.
		EngineLoop.Reset();
		Assert.Equal(0, RunSceneZero());
		Assert.Equal(id, Main.Instance.player.id);
		Assert.Equal(uniqueId, SharedPrefs.UniqueId);
		Assert.Equal(session + 1, Main.Instance.session.counter);
	}

	[Fact]
	public void WithoutAServerTheFatalNetworkErrorWindowQuits()
	{
		Main.initialUrl = ClosedLoopbackUrl();

		// With no server, the run returns 1 rather than 0.
		Assert.Equal(1, RunSceneZero());
		Assert.True(EngineLoop.QuitRequested);
		Assert.False(Main.isLoadingDone);
	}
}
