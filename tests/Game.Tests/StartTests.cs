/*
 * Checks startup pieces of the example within one process. These cover starting as host, how
 * Logger routes messages into channel files by priority, how many lines it keeps on screen, and
 * how MainThreadDispatcher defers a callback queued from another thread until the next frame. Each
 * test loads its own World and reads the log files that World's run writes.
 */
using System.Linq;
using System.Threading;
using LiteNetLib.Utils;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void HostOpensTheServerSocketAndSpawnsTheObserverCamera()
	{
		using (World world = new World())
		{
			world.Key("LeftArrow");
			Assert.True(world.Net.IsServer);
			Assert.NotNull(world.Level.MainCameraTransform.parent.GetComponent<ObserverCam>());
			Assert.True(world.Logged("Server socket open. Port " + world.Port, "NETWORKING.log"));
			Assert.True(world.Logged("Starting Network Thread...", "NETWORKING.log"));
			// A second start, as server or client, starts nothing.
			world.Key("LeftArrow");
			world.Key("RightArrow");
			// Log runs a frame before reading, so the repeated starts have had a chance to log.
			string log = world.Log("NETWORKING.log");
			Assert.DoesNotContain("Server failed to open socket", log);
			Assert.DoesNotContain("Starting Client", log);
		}
	}

	[Fact]
	public void LoggerWritesEachLogByTheChannelLevels()
	{
		using (World world = new World())
		{
			// Low priority is dropped from ALL.log on the default channel but kept on networking,
			// so the cut depends on each channel's level.
			Logger.Log("normal default");
			Logger.Log("low default", Log_Channel.DEFAULT, Log_Priority.LOW);
			Logger.Log("low networking", Log_Channel.NETWORKING, Log_Priority.LOW);
			Logger.Log("performance only", Log_Channel.PERFORMANCE);
			Logger.LogWarning("a warning", Log_Channel.PHYSICS);
			Logger.LogError("an error");
			string all = world.Log("ALL.log");
			Assert.Contains("<DEFAULT> normal default", all);
			Assert.Contains("<NETWORKING> low networking", all);
			Assert.Contains("<PHYSICS> <WARNING> a warning", all);
			Assert.Contains("<ERROR> an error", all);
			Assert.DoesNotContain("low default", all);
			Assert.DoesNotContain("performance only", all);
			// A message left out of ALL.log still reaches its own channel file.
			Assert.Contains("performance only", world.Log("PERFORMANCE.log"));
			Assert.Contains("a warning", world.Log("WARNINGS.log"));
			Assert.DoesNotContain("an error", world.Log("WARNINGS.log"));
			Assert.Contains("an error", world.Log("ERRORS.log"));
			Assert.Contains("a warning", world.Log("PHYSICS.log"));
		}
	}

	[Fact]
	public void LoggerKeepsAtMostFourteenLinesOnScreen()
	{
		using (World world = new World())
		{
			for (int i = 0; i < 30; i++) Logger.Log("line " + i);
			world.Frames(1);
			// Null texts are dropped so that only filled lines count.
			string[] shown = world.Level.Temporary.GetComponentsInChildren<TextMesh>().Select(t => t.text).Where(t => t != null).ToArray();
			Assert.Equal(Logger.MAX_LOG_SIZE, shown.Length);
			Assert.Contains("line 29", shown);
			Assert.DoesNotContain("line 15", shown);
		}
	}

	[Fact]
	public void DispatcherRunsQueuedCallbacksOnTheMainThreadWithTheirBytes()
	{
		using (World world = new World())
		{
			int mainThread = Thread.CurrentThread.ManagedThreadId, ranOn = 0;
			byte[] got = null;
			// The callback is queued from another thread, and that thread is joined. Nothing runs
			// until the next frame drains the queue on this thread.
			Thread net = new Thread(() => MainThreadDispatcher.Add(reader =>
			{
				ranOn = Thread.CurrentThread.ManagedThreadId;
				got = reader.Data;
			}, new byte[] { 1, 2, 3 }));
			net.Start();
			net.Join();
			Assert.Null(got);
			world.Frames(1);
			Assert.Equal(mainThread, ranOn);
			Assert.Equal(new byte[] { 1, 2, 3 }, got);
		}
	}
}
