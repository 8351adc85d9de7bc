using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.Headless;
using Xunit;

// The game's state is static (the engine's objects, GVar, NetClient): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test's game: its own PlayerPrefs file and data folder, the game server stand-in on a free port
/// (the built stubs/GameServer, started as a process) and the engine's player with the game's scene table.
/// <see cref="Start"/> a scene, <see cref="Run"/> the player's commands (README), read <see cref="Screen"/>
/// and <see cref="ServerLog"/>; Dispose ends the server and removes the files.
/// </summary>
public sealed class Game : IDisposable
{
	private readonly string folder = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));
	private readonly StringWriter output = new StringWriter();
	private readonly List<string> serverLog = new List<string>();
	private readonly Process server;

	public Game(bool withServer = true)
	{
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(folder, "playerprefs.json"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder + Path.DirectorySeparatorChar);
		int port = FreePort();
		Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port.ToString());
		Environment.SetEnvironmentVariable("GAME_LATEST_VERSION", null);
		if (withServer)
		{
			server = StartServer(port);
		}

		Player.Reset();
		NetClient.Reset();
		GVar.Clean();
		SceneHelper.goingToReplay = false;
		ChatSubMenu.chatMessageContents = new List<ChatMessageContents>();
		ChatSubMenu.allianceChatMessageContents = new List<ChatMessageContents>();
		PaySDK.canUcLogin = true;
		PaySDK.canGotoLoading = false;
		PaySDK.bLogout = false;
		PaySDK.userID = -1;
		PaySDK.testPurchasesSucceed = false;
		GameStart.AddScenes();
		Player.Output = output;
	}

	/// <summary>Loads the scene ("Login", "MainMenuNew", "Main" or a game scene) and runs its first frame.</summary>
	public void Start(string scene)
	{
		Player.Start(scene);
		Player.Frames(1);
	}

	/// <summary>Runs the player's commands, one frame after each; returns what they printed ("! ..." for a fault).</summary>
	public string Run(params string[] commands)
	{
		int from = output.GetStringBuilder().Length;
		foreach (string command in commands)
		{
			Player.Command(command);
		}
		return output.GetStringBuilder().ToString(from, output.GetStringBuilder().Length - from);
	}

	/// <summary>Runs frames until done, for up to ten seconds of game time (the server answers in wall-clock time); fails when not done.</summary>
	public void Until(Func<bool> done)
	{
		for (int i = 0; i < 100 && !done(); i++)
		{
			Thread.Sleep(30);
			Run("wait 0.1");
		}
		Assert.True(done());
	}

	/// <summary>What the screen shows under the path (or all of it), one "path: text" line each.</summary>
	public string Screen(string path = null)
	{
		return Player.ScreenText(path);
	}

	/// <summary>The server's log lines so far.</summary>
	public string[] ServerLog
	{
		get
		{
			lock (serverLog)
			{
				return serverLog.ToArray();
			}
		}
	}

	/// <summary>A line on the server's console: its operator's command (README).</summary>
	public void ServerConsole(string line)
	{
		server.StandardInput.WriteLine(line);
	}

	/// <summary>Waits (up to 5 s) for a server log line that contains the text.</summary>
	public bool ServerLogged(string text)
	{
		for (int i = 0; i < 100; i++)
		{
			if (ServerLog.Any(line => line.Contains(text)))
			{
				return true;
			}
			Thread.Sleep(50);
		}
		return false;
	}

	public void Dispose()
	{
		Player.Reset();
		NetClient.Reset();
		if (server != null)
		{
			server.Kill();
			server.WaitForExit();
			server.Dispose();
		}
		Directory.Delete(folder, true);
	}

	private static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	private Process StartServer(int port)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GameServer.dll"))
		{
			RedirectStandardOutput = true,
			RedirectStandardInput = true,
			UseShellExecute = false
		};
		info.Environment["GAME_SERVER_PORT"] = port.ToString();
		Process process = Process.Start(info);
		process.OutputDataReceived += (sender, e) =>
		{
			if (e.Data != null)
			{
				lock (serverLog)
				{
					serverLog.Add(e.Data);
				}
			}
		};
		process.BeginOutputReadLine();
		if (!ServerLogged("listening on"))
		{
			throw new InvalidOperationException("The game server stand-in did not start.");
		}
		return process;
	}
}
