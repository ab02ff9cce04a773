using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The example's scene, loaded in the stand-in host for one test.
sealed class World : IDisposable
{
	/// <summary>
	/// Basing ports on the process id keeps concurrent test processes apart. For example, pid 12345
	/// gives a first Port of 32346, since Increment runs before use.
	/// </summary>
	static int nextPort = 20000 + Environment.ProcessId % 20000;
	public readonly LevelController Level;
	public readonly int Port = Interlocked.Increment(ref nextPort);

	public World()
	{
		// Static engine state from the previous test is cleared before the scene is built.
		Host.Reset();
		Level = Scene.Build(new[] { "-port", Port.ToString() });
		Host.Load();
	}

	public Multiplayer Net { get { return Level.multiplayer; } }

	public void Frames(int count)
	{
		// Each frame advances a fixed 0.02 seconds, however long it really takes.
		for (int i = 0; i < count; i++) Host.Frame(0.02f);
	}

	// Runs frames (with the real time they take) until the condition holds.
	public bool Until(Func<bool> condition, double seconds = 15)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			Frames(1);
			if (condition()) return true;
			// Gives the peer processes and the net thread time between frames.
			Thread.Sleep(10);
		}
		return false;
	}

	public void Key(string command)
	{
		Host.Command(command);
		Frames(1);
	}

	// What the Logger wrote so far in the named log of this run.
	public string Log(string file)
	{
		Frames(1);
		// Each run writes to a new folder, and the newest one is this run's.
		string dir = Directory.GetDirectories(Path.Combine(Application.dataPath, "Logs")).OrderBy(Directory.GetLastWriteTimeUtc).Last();
		// ReadWrite sharing is needed because the Logger still holds the file open for writing.
		using (FileStream s = new FileStream(Path.Combine(dir, file), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			return new StreamReader(s).ReadToEnd();
		}
	}

	public bool Logged(string text, string file = "ALL.log", double seconds = 15)
	{
		return Until(() => Log(file).Contains(text), seconds);
	}

	public void Dispose()
	{
		// The game's net thread never ends: leave it polling a stopped socket with no role.
		if (Net.netManager != null) Net.netManager.Stop();
		Net.IsServer = Net.IsClient = false;
		// The dispatcher's queue is static: what the net thread left in it belongs to this scene.
		lock (MainThreadDispatcher.ExecutionQueue) MainThreadDispatcher.ExecutionQueue.Clear();
		Host.Shutdown();
	}
}

// The example run as another process, in a folder of its own, fed input lines.
sealed class Peer : IDisposable
{
	readonly Process process;
	/// <summary>
	/// A folder of its own keeps each peer's logs apart from this process's and from other peers'.
	/// </summary>
	public readonly string Folder = Directory.CreateTempSubdirectory("peer").FullName;

	public Peer(int port, bool server)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = Folder, RedirectStandardInput = true, RedirectStandardOutput = true };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
		start.ArgumentList.Add("-port");
		start.ArgumentList.Add(port.ToString());
		if (server) start.ArgumentList.Add("-batchmode");
		process = Process.Start(start);
		// Standard output is drained so the child never blocks on a full pipe.
		process.OutputDataReceived += (s, e) => { };
		process.BeginOutputReadLine();
	}

	// Runs the peer's setup; a peer whose setup fails is ended at once.
	public Peer Check(Action setup)
	{
		try
		{
			setup();
			return this;
		}
		catch
		{
			Dispose();
			throw;
		}
	}

	public void Send(string line)
	{
		process.StandardInput.WriteLine(line);
		process.StandardInput.Flush();
	}

	public string Log()
	{
		string logs = Path.Combine(Folder, "Data", "Logs");
		// Before the peer has logged anything this returns empty, so Logged keeps waiting.
		if (!Directory.Exists(logs)) return "";
		return string.Concat(Directory.GetDirectories(logs).Select(d => Read(Path.Combine(d, "ALL.log"))));
	}

	static string Read(string path)
	{
		if (!File.Exists(path)) return "";
		using (FileStream s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			return new StreamReader(s).ReadToEnd();
		}
	}

	public bool Logged(string text, double seconds = 15)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			if (Log().Contains(text)) return true;
			Thread.Sleep(50);
		}
		return false;
	}

	public void Quit()
	{
		Send("quit");
		// A peer still running after 10 seconds is killed with its children in Dispose.
		process.WaitForExit(10000);
	}

	public void Dispose()
	{
		if (!process.HasExited) process.Kill(true);
	}
}
