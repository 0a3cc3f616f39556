/*
 * Exercises CLog over loopback TCP: with no listener its wait and print return 0, with one Dispose
 * sends the last line then closes, and end to end the sample program's 200 lines reach a python
 * monitor on port 5588.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TorsaRo;
using Xunit;

namespace LogOutputSample.Tests
{
	public class LogTests
	{
		[Fact]
		public void WithoutMonitorWaitTimesOutAndPrintFails()
		{
			// Port 0 makes the OS pick a free port; stopping at once leaves a port nothing listens
			// on.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			CLog log = new CLog("127.0.0.1", port, "MA", 0);
			Assert.Equal(0u, log.WaitMonitorReady(300));
			Assert.Equal(0u, log.Print("lost"));
		}

		[Fact]
		public void DisposeClosesTheConnectionAtOnce()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			CLog log = new CLog("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "MA", 0);
			// The listener is already started, so the connection waits in its backlog and this can
			// return 1 before AcceptTcpClient runs.
			Assert.Equal(1u, log.WaitMonitorReady(1000));
			using (TcpClient client = listener.AcceptTcpClient())
			using (var reader = new StreamReader(client.GetStream()))
			{
				client.ReceiveTimeout = 2000;
				log.Print("last");
				log.Dispose();
				Assert.Equal("MA last", reader.ReadLine());
				// Null means the peer closed the stream; the receive timeout keeps a hang from
				// stalling the test.
				Assert.Null(reader.ReadLine());
			}
			listener.Stop();
		}

		[Fact]
		public void ProgramSendsMainAndSubMessagesToMonitor()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			var lines = new ConcurrentQueue<string>();
			var monitor = new Process { StartInfo = new ProcessStartInfo("python3", "UnicoMonitor.py 5588")
				{ WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true } };
			monitor.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Enqueue(e.Data); };
			monitor.Start();
			try
			{
				monitor.BeginOutputReadLine();
				using (Process program = Process.Start(new ProcessStartInfo("mono", "LogOutputSample.exe")
					{ WorkingDirectory = dir, UseShellExecute = false }))
				{
					Assert.True(program.WaitForExit(15000));
				}
				// Output arrives asynchronously, so poll up to 5 s in 50 ms steps for 100 main
				// plus 100 sub lines.
				for (int waited = 0; lines.Count < 200 && waited < 5000; waited += 50)
					Thread.Sleep(50);

				Assert.Equal(200, lines.Count);
				// Where keeps order, so each prefix must run 1 to 100 in sequence, though MA and
				// SU lines may interleave.
				Assert.Equal(Enumerable.Range(1, 100).Select(n => $"MA (x86 C#) Test Message for Main : [{n}]"),
					lines.Where(l => l.StartsWith("MA ")));
				Assert.Equal(Enumerable.Range(1, 100).Select(n => $"SU (x86 C#) 01234567890123456789 for Sub : [{n}]"),
					lines.Where(l => l.StartsWith("SU ")));
			}
			finally
			{
				monitor.Kill();
			}
		}
	}
}
