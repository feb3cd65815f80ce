using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Garmerel.Native.Crossplatform;
using GameServer;
using UnityEngine;
using Xunit;

// Job 1: the start, as the host runs scene 0.
[Collection("Engine")]
public class StartTests : IDisposable
{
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
	}

	private static int RunSceneZero()
	{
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
		int id = Main.Instance.player.id;
		string uniqueId = SharedPrefs.UniqueId;
		Assert.NotNull(_server.State.FindPlayer(uniqueId));
		Assert.True(Main.Instance.sceneController.isLoadingNow);
		Assert.NotNull(LevelLibrary.Instance.GetItem(1));

		EngineLoop.Reset();
		Assert.Equal(0, RunSceneZero());
		Assert.Equal(id, Main.Instance.player.id);
		Assert.Equal(uniqueId, SharedPrefs.UniqueId);
	}

	[Fact]
	public void WithoutAServerTheFatalNetworkErrorWindowQuits()
	{
		var closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		Main.initialUrl = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/design";
		closed.Stop();

		Assert.Equal(1, RunSceneZero());
		Assert.True(EngineLoop.QuitRequested);
		Assert.False(Main.isLoadingDone);
	}
}
