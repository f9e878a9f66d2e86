using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using FileTransfer;
using Xunit;

namespace FileManager.Tests
{
	/// <summary>
	/// Test helper: a receiver folder served by the receiver stand-in through socat on a pty, and a
	/// serial connection and device to it as MainForm makes them.
	/// </summary>
	sealed class Receiver : IDisposable
	{
		private readonly Process socat;

		/// <param name="product">The product name the stand-in reports.</param>
		/// <param name="program">Another program at the other end of the line instead of the stand-in.</param>
		public Receiver(string product = "SP80", string program = null)
		{
			Folder = Path.Combine(Path.GetTempPath(), "receiver-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(Folder, "0"));
			Directory.CreateDirectory(Path.Combine(Folder, "3"));
			PortName = Path.Combine(Folder, "COM7");

			string standIn = Path.Combine(Path.GetDirectoryName(typeof(Receiver).Assembly.Location), "ReceiverStandIn.exe");
			string peer = program ?? string.Format("EXEC:\"mono {0} {1} --product {2}\"", standIn, Folder, product);
			socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} {1}", PortName, peer))
			{
				UseShellExecute = false
			});
			for (int wait = 0; wait < 100 && !File.Exists(PortName); wait++)
				Thread.Sleep(50);

			Connection = new SerialConnection(PortName, 19200);
			Device = new Sp4Device(Connection);
		}

		public string Folder { get; private set; }
		public string PortName { get; private set; }
		public SerialConnection Connection { get; private set; }
		public Sp4Device Device { get; private set; }

		/// <summary>
		/// Writes a file of random bytes on a drive of the receiver and returns its content.
		/// </summary>
		public byte[] AddFile(string drive, string name, int length)
		{
			byte[] content = new byte[length];
			new Random(length).NextBytes(content);
			Directory.CreateDirectory(Path.Combine(Folder, drive));
			File.WriteAllBytes(Path.Combine(Folder, drive, name), content);
			return content;
		}

		/// <summary>
		/// Opens the port and identifies the receiver, as MainForm's Connect does.
		/// </summary>
		public void Identify()
		{
			Assert.True(Device.Connect());
			AsyncRequest request = Device.GetIdentificationAsync();
			Complete(request);
			Assert.True(Device.GetIdentification(request));
		}

		/// <summary>
		/// Sends a request, waits for its first completion notice and acknowledges it.
		/// </summary>
		public static void Complete(AsyncRequest request, int timeout = 20000)
		{
			ManualResetEvent done = new ManualResetEvent(false);
			request.AsyncResponseReceived += (sender, e) => done.Set();
			request.Send();
			Assert.True(done.WaitOne(timeout), "no answer");
			request.Acknowledge();
		}

		/// <summary>
		/// Waits until the condition holds, or fails after the time-out.
		/// </summary>
		public static void WaitFor(Func<bool> condition, int timeout = 20000)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(watch.ElapsedMilliseconds < timeout, "timed out");
				Thread.Sleep(50);
			}
		}

		public void Dispose()
		{
			Device.Disconnect();
			// socat ends on SIGTERM and closes the stand-in's input, which then exits.
			if (!socat.HasExited)
				Process.Start("kill", socat.Id.ToString()).WaitForExit();
			socat.WaitForExit();
			Directory.Delete(Folder, true);
		}
	}
}
