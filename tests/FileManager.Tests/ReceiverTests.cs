using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FileTransfer;
using Xunit;

namespace FileManager.Tests
{
	/// <summary>
	/// The receiver jobs, each through SerialConnection and Sp4Device over a pty to the receiver
	/// stand-in, with the browsers and the operation queue joined as MainForm joins them.
	/// </summary>
	public class ReceiverTests
	{
		/// <summary>
		/// Identifies the receiver and shows its drives, as Connect does; returns the receiver list.
		/// </summary>
		private static ListView StartBrowser(Receiver receiver)
		{
			// The device is identified before the browser starts; the drive tests expect the
			// removable drive's name to follow the reported product.
			receiver.Identify();
			ListView listView = new ListView();
			ReceiverBrowser browser = new ReceiverBrowser(listView, new TextBox(), receiver.Device);
			// Start returns before the reply arrives, so the list is read only once the reply's
			// event has fired, or the assert fails after 20 s.
			ManualResetEvent received = new ManualResetEvent(false);
			browser.DriveListRequestReceived += (sender, e) => received.Set();
			browser.Start();
			Assert.True(received.WaitOne(20000));
			return listView;
		}

		private static List<RemoteFileInfo> ListFiles(Receiver receiver, string drive)
		{
			AsyncRequest request = receiver.Device.GetFileListAsync(drive);
			// Complete sends the request and waits for its notice; only after that is GetFileList
			// asked to read the reply the request holds.
			Receiver.Complete(request);
			return receiver.Device.GetFileList(request);
		}

		/// <summary>
		/// The queue as MainForm builds it, with the PC browser showing the given folder.
		/// </summary>
		private static FileOperationManager Manager(Receiver receiver, string computerFolder, out ManualResetEvent completed)
		{
			// A fresh browser pair and queue on each call, so a queue left behind by a cancelled
			// run cannot reach the next job.
			ListView receiverList = new ListView();
			ReceiverBrowser receiverBrowser = new ReceiverBrowser(receiverList, new TextBox(), receiver.Device);
			ComputerBrowser computerBrowser = new ComputerBrowser(new ListView(), new TextBox());
			computerBrowser.BrowserPath = computerFolder;
			// The list is virtual, so tests read queue entries through GetListItem(index), not
			// through the ListView's Items.
			FileOperationManager manager = new FileOperationManager(new ListView() { VirtualMode = true });
			manager.SetBrowsers(receiverBrowser, computerBrowser);
			// The event that Completed sets is handed back through the out parameter, so callers
			// can wait for the end without subscribing themselves.
			ManualResetEvent done = new ManualResetEvent(false);
			manager.Completed += (sender, e) => done.Set();
			completed = done;
			return manager;
		}

		/// <summary>
		/// Runs the queue and cancels it once the first operation has reported progress. Given the
		/// connection, the data monitor waits for the cancel before it reads the port again, so the
		/// block asked for after the first has no reply read yet when Cancel comes.
		/// </summary>
		private static void CancelAfterFirstBlock(FileOperationManager manager, ManualResetEvent completed, AsyncConnection connection = null)
		{
			ManualResetEvent progressed = new ManualResetEvent(false);
			// Subscribed before Run, so the first progress notice cannot be missed.
			manager.GetListItem(0).FileOperation.ProgressChanged += (sender, e) => progressed.Set();
			manager.Run();
			// This handler blocks the thread that raises AsyncDataReceived until completed is set
			// or 20 s pass; it is added after Run, so that the cancel lands at a fixed point. With
			// no connection given, the cancel falls wherever the transfer happens to be.
			if (connection != null)
				connection.AsyncDataReceived += (sender, e) => completed.WaitOne(20000);
			Assert.True(progressed.WaitOne(20000));
			// Cancel comes only after a progress notice, so at least one block has moved;
			// completed is also what releases the blocked reader.
			manager.Cancel();
			Assert.True(completed.WaitOne(20000));
		}

		/// <summary>
		/// Copies a small receiver file into the PC folder through a new queue, as the job after a
		/// cancel; it must arrive byte-identical.
		/// </summary>
		private static void AssertTheNextCopyArrivesWhole(Receiver receiver, string folder)
		{
			// The length 100000 also seeds AddFile's Random, so the content is the same on every
			// run; the new name keeps it apart from the cancelled job's files.
			byte[] content = receiver.AddFile("3", "A0001.347", 100000);
			ManualResetEvent completed;
			FileOperationManager manager = Manager(receiver, folder, out completed);
			// The RemoteFileInfo is built by hand for drive 3, so no list request is needed and
			// only the copy itself talks to the receiver after the cancel.
			manager.AddCopyOperation(new RemoteFileInfo(receiver.Device, RemoteFileTypeEnum.File, Path.Combine("3", "A0001.347"), content.Length, DateTime.Now), folder);
			manager.Run();
			Assert.True(completed.WaitOne(20000));
			// A byte-for-byte match shows that no reply left over from the cancelled job was taken
			// into this file.
			Assert.Equal(content, File.ReadAllBytes(Path.Combine(folder, "A0001.347")));
		}

		private static string NewFolder()
		{
			// A GUID name keeps runs apart; each caller deletes its folder itself.
			string folder = Path.Combine(Path.GetTempPath(), "pc-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		[Fact]
		public void ConnectIdentifiesTheReceiverAndListsItsDrivesByName()
		{
			using (Receiver receiver = new Receiver("SP80"))
			{
				// Folder 1 stands for present removable media; without it the drive is left out,
				// as the next test shows.
				Directory.CreateDirectory(Path.Combine(receiver.Folder, "1"));
				ListView listView = StartBrowser(receiver);

				Assert.Equal("SP80", receiver.Device.Name);
				// Assert.Equal on arrays checks the order as well as the names.
				Assert.Equal(new[] { "Internal memory", "Log files", "SD card" }, Ui.Names(listView));
			}
		}

		[Fact]
		public void TheRemovableDriveFollowsTheModelAndIsLeftOutWithoutMedia()
		{
			using (Receiver receiver = new Receiver("MB1"))
			{
				// For this model folder 2 is the removable drive, listed as USB memory.
				Directory.CreateDirectory(Path.Combine(receiver.Folder, "2"));
				Assert.Equal(new[] { "Internal memory", "Log files", "USB memory" }, Ui.Names(StartBrowser(receiver)));
			}
			using (Receiver receiver = new Receiver("SP80"))
			{
				// No removable-media folder here, so only the two fixed drives are listed.
				Assert.Equal(new[] { "Internal memory", "Log files" }, Ui.Names(StartBrowser(receiver)));
			}
		}

		[Fact]
		public void ARefreshBeforeTheLastReplyLeavesNoRequestListeningAndTheNextShowsEachDriveOnce()
		{
			using (Receiver receiver = new Receiver("SP80"))
			{
				Directory.CreateDirectory(Path.Combine(receiver.Folder, "1"));
				receiver.Identify();
				ListView listView = new ListView();
				ReceiverBrowser browser = new ReceiverBrowser(listView, new TextBox(), receiver.Device);
				int replies = 0;
				// Interlocked, because the event is raised on the reply thread while the test
				// thread reads the count.
				browser.DriveListRequestReceived += (sender, e) => Interlocked.Increment(ref replies);
				// The first request is replaced before its reply is read, so only the second one
				// tells its end.
				browser.Start();
				browser.Refresh();
				Receiver.WaitFor(() => replies == 1);

				browser.Refresh();
				Receiver.WaitFor(() => replies == 2);
				// Exactly three names are expected, so a drive listed twice would fail here.
				Assert.Equal(new[] { "Internal memory", "Log files", "SD card" }, Ui.Names(listView));
			}
		}

		[Fact]
		public void OpeningADriveListsItsFilesAndGoingUpReturnsToTheDrives()
		{
			using (Receiver receiver = new Receiver())
			{
				receiver.AddFile("0", "G0001A26.347", 100000);
				receiver.AddFile("0", "notes.txt", 12);
				ListView listView = StartBrowser(receiver);

				Ui.Open(listView, "Internal memory");
				// Ui.Open emptied the list, so a count of 3 means the reply has been shown: the up
				// row plus the two files.
				Receiver.WaitFor(() => listView.Items.Count == 3);
				Assert.Equal(new[] { "..", "G0001A26.347", "notes.txt" }, Ui.Names(listView));
				ListViewItem file = listView.Items[1];
				// The size is formatted N0 in the current culture, the type is the extension
				// followed by "File", and the date is checked by day only, since the files were
				// just written.
				Assert.Equal(100000.ToString("N0"), file.SubItems[1].Text);
				Assert.Equal("347 File", file.SubItems[2].Text);
				Assert.Equal(DateTime.Today, DateTime.Parse(file.SubItems[3].Text).Date);

				Ui.Open(listView, "..");
				// Going up lists only the two fixed drives again, since no removable folder
				// exists.
				Receiver.WaitFor(() => listView.Items.Count == 2);
				Assert.Equal(new[] { "Internal memory", "Log files" }, Ui.Names(listView));

				// An empty drive shows only the way back up.
				Ui.Open(listView, "Log files");
				Receiver.WaitFor(() => listView.Items.Count == 1);
				Assert.Equal(new[] { ".." }, Ui.Names(listView));
			}
		}

		[Fact]
		public void CopyDownloadsReceiverFilesIntoThePcFolder()
		{
			using (Receiver receiver = new Receiver())
			{
				byte[] first = receiver.AddFile("0", "G0001A26.347", 100000);
				byte[] second = receiver.AddFile("0", "G0002A26.347", 65536);
				receiver.Identify();
				string folder = NewFolder();
				// The PC list has moved on to another folder since the copy was queued.
				ManualResetEvent completed;
				// The browser shows the temp root while the copies target another folder, so the
				// copies must go to the folder given to AddCopyOperation.
				FileOperationManager manager = Manager(receiver, Path.GetTempPath(), out completed);

				// Each listed file gets its own queued copy, in listing order.
				foreach (RemoteFileInfo file in ListFiles(receiver, "0"))
					manager.AddCopyOperation(file, folder);
				Assert.True(manager.Run());
				// Run reports only the start; the end comes through Completed, with a longer wait
				// for two files.
				Assert.True(completed.WaitOne(30000));

				Assert.Equal(first, File.ReadAllBytes(Path.Combine(folder, "G0001A26.347")));
				Assert.Equal(second, File.ReadAllBytes(Path.Combine(folder, "G0002A26.347")));
				// Exactly two files, so no .PART file is left beside the copies.
				Assert.Equal(2, Directory.GetFiles(folder).Length);
				Assert.False(manager.IsRunning);
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void DeleteRemovesReceiverFiles()
		{
			using (Receiver receiver = new Receiver())
			{
				receiver.AddFile("0", "old.txt", 10);
				receiver.AddFile("0", "keep.log", 10);
				receiver.Identify();
				ManualResetEvent completed;
				// A delete needs no PC folder, so the computer browser's path is null.
				FileOperationManager manager = Manager(receiver, null, out completed);

				// A pattern lists the files of its folder.
				manager.AddDeleteOperation(ListFiles(receiver, Path.Combine("0", "*.txt")).Single());
				manager.Run();
				Assert.True(completed.WaitOne(20000));

				Assert.Equal(RemoteFileOperationStatusEnum.Succeeded, manager.GetListItem(0).FileOperation.Status);
				// keep.log survives, so only the one file the pattern matched was deleted.
				Assert.Equal(new[] { "keep.log" }, Directory.GetFiles(Path.Combine(receiver.Folder, "0")).Select(Path.GetFileName));
			}
		}

		[Fact]
		public void UploadWritesTheFileOnTheReceiverAndKeepsTheLocalFile()
		{
			using (Receiver receiver = new Receiver())
			{
				receiver.Identify();
				string folder = NewFolder();
				string local = Path.Combine(folder, "upload.bin");
				byte[] content = new byte[5000];
				// A fixed seed gives the same content on every run.
				new Random(1).NextBytes(content);
				File.WriteAllBytes(local, content);
				ManualResetEvent completed;
				FileOperationManager manager = Manager(receiver, folder, out completed);

				// Upload overload: the local FileInfo is the source and the RemoteFileInfo names
				// the receiver path as target.
				manager.AddCopyOperation(new FileInfo(local), new RemoteFileInfo(receiver.Device, Path.Combine("0", "upload.bin")));
				manager.Run();
				Assert.True(completed.WaitOne(20000));

				Assert.Equal(RemoteFileOperationStatusEnum.Succeeded, manager.GetListItem(0).FileOperation.Status);
				Assert.Equal(content, File.ReadAllBytes(Path.Combine(receiver.Folder, "0", "upload.bin")));
				// The source file is left unchanged by the upload.
				Assert.Equal(content, File.ReadAllBytes(local));
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void CancelStopsTheQueueAndRemovesPartialFiles()
		{
			using (Receiver receiver = new Receiver())
			{
				// Two 4 MB files keep the transfer running long enough for Cancel to land inside
				// the first one.
				receiver.AddFile("0", "BIG1.bin", 4000000);
				receiver.AddFile("0", "BIG2.bin", 4000000);
				receiver.Identify();
				string folder = NewFolder();
				ManualResetEvent completed;
				FileOperationManager manager = Manager(receiver, folder, out completed);
				foreach (RemoteFileInfo file in ListFiles(receiver, "0"))
					manager.AddCopyOperation(file, folder);

				// Passing the connection holds back the next reply until the queue ends.
				CancelAfterFirstBlock(manager, completed, receiver.Connection);

				// Cancel ends the running copy and the waiting one alike, and the first copy's
				// partial file is removed.
				Assert.Equal(RemoteFileOperationStatusEnum.Cancelled, manager.GetListItem(0).FileOperation.Status);
				Assert.Equal(RemoteFileOperationStatusEnum.Cancelled, manager.GetListItem(1).FileOperation.Status);
				Assert.Empty(Directory.GetFiles(folder));
				// After a cancel the port must still be in step with the receiver.
				AssertTheNextCopyArrivesWhole(receiver, folder);
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ACopyWhoseLocalFileCannotBeOpenedFailsAndEndsTheQueue()
		{
			using (Receiver receiver = new Receiver())
			{
				receiver.AddFile("0", "C.txt", 10);
				receiver.Identify();
				string folder = NewFolder();
				// A directory under the partial-file name means the copy's local file cannot be
				// opened as a file.
				Directory.CreateDirectory(Path.Combine(folder, "C.txt.PART"));
				ManualResetEvent completed;
				FileOperationManager manager = Manager(receiver, folder, out completed);

				manager.AddCopyOperation(ListFiles(receiver, "0").Single(), folder);
				// The second job uploads a local file that does not exist.
				manager.AddCopyOperation(new FileInfo(Path.Combine(folder, "missing.txt")), new RemoteFileInfo(receiver.Device, Path.Combine("0", "missing.txt")));
				manager.Run();
				Assert.True(completed.WaitOne(20000));

				// Both entries end Failed, and the queue is no longer running once Completed has
				// fired.
				Assert.Equal(RemoteFileOperationStatusEnum.Failed, manager.GetListItem(0).FileOperation.Status);
				Assert.Equal(RemoteFileOperationStatusEnum.Failed, manager.GetListItem(1).FileOperation.Status);
				Assert.False(manager.IsRunning);
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AnUploadCancelledAfterItsFirstBlockEndsCancelledAndTheReceiverStillAnswers()
		{
			using (Receiver receiver = new Receiver())
			{
				receiver.Identify();
				string folder = NewFolder();
				string local = Path.Combine(folder, "big.bin");
				// A zero-filled 4 MB file, large enough to span many blocks.
				File.WriteAllBytes(local, new byte[4000000]);
				ManualResetEvent completed;
				FileOperationManager manager = Manager(receiver, folder, out completed);
				manager.AddCopyOperation(new FileInfo(local), new RemoteFileInfo(receiver.Device, Path.Combine("0", "big.bin")));

				CancelAfterFirstBlock(manager, completed);

				Assert.Equal(RemoteFileOperationStatusEnum.Cancelled, manager.GetListItem(0).FileOperation.Status);
				AssertTheNextCopyArrivesWhole(receiver, folder);
				// Drive 0 lists only big.bin, so the cancelled upload leaves its file on the
				// receiver; A0001.347 went to drive 3.
				Assert.Equal("big.bin", Path.GetFileName(ListFiles(receiver, "0").Single().FileName));
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ARequestTheReceiverRefusesWithNakFails()
		{
			using (Receiver receiver = new Receiver())
			{
				receiver.Identify();
				// No such file exists on drive 0, so the receiver refuses, and the operation must
				// report Failed through Completed.
				RemoteFileDelete delete = new RemoteFileDelete(new RemoteFileInfo(receiver.Device, Path.Combine("0", "missing.txt")));
				ManualResetEvent completed = new ManualResetEvent(false);
				delete.Completed += (sender, e) => completed.Set();
				delete.Start();
				Assert.True(completed.WaitOne(20000));
				Assert.Equal(RemoteFileOperationStatusEnum.Failed, delete.Status);
			}
		}

		[Fact]
		public void AnOperationWhoseRequestCannotBeSentFailsAtOnce()
		{
			// The port is not open, so each request fails inside Send.
			Sp4Device device = new Sp4Device(new SerialConnection(Path.Combine(Path.GetTempPath(), "COM98"), 19200));
			string folder = NewFolder();
			RemoteFileInfo file = new RemoteFileInfo(device, Path.Combine("0", "a.txt"));
			foreach (RemoteFileOperation operation in new RemoteFileOperation[] {
				new RemoteFileDelete(file), new RemoteFileCopy(file, new FileInfo(Path.Combine(folder, "a.txt.PART"))) })
			{
				operation.Start();
				// Status is read right after Start with no wait, so the failure must be set
				// synchronously.
				Assert.Equal(RemoteFileOperationStatusEnum.Failed, operation.Status);
			}
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// A connection that is not a serial port: the device's reply is read from memory, and what
		/// is sent to it is kept.
		/// </summary>
		private sealed class MemoryConnection : AsyncConnection
		{
			public MemoryConnection(string reply)
			{
				// The reply is fixed at construction; the output stream keeps every byte the
				// request writes, so the command line can be checked.
				InputStream = new MemoryStream(Encoding.ASCII.GetBytes(reply));
				OutputStream = new MemoryStream();
			}

			/// <summary>
			/// Always open, so Send goes ahead without a real port.
			/// </summary>
			public override bool IsOpen { get { return true; } }
			public override void Open() { }
			public override void Close() { }

			public void Receive()
			{
				// Raises the data event on the caller's thread, as a port does when bytes come in.
				OnAsyncDataReceived();
			}
		}

		[Fact]
		public void ARequestSendsItsCommandLineAndFailsOnAReplyThatEndsEarlyOrAnswersSomethingElse()
		{
			// Filled only through OpenFileAsync's out parameter; its value is not checked.
			long blockLength;
			var cases = new Dictionary<string, Func<Device, AsyncRequest>>
			{
				{ "$PASHR,FIL,LST,2,0,a.txt,1,13122026,120000*00\r\n", device => device.GetFileListAsync("0") },
				{ "$PASHR,FIL,W", device => device.OpenFileAsync(Path.Combine("0", "a.txt"), true, out blockLength) },
				{ "$PASHR,FIL,WRT,0*00\r\n", device => device.GetFileBlockAsync(Path.Combine("0", "a.txt"), 0) },
			};
			foreach (var reply in cases)
			{
				MemoryConnection connection = new MemoryConnection(reply.Key);
				// A new device for each case, so no request state carries over.
				AsyncRequest request = reply.Value(new Sp4Device(connection));
				request.Send();
				// Receive runs on its own thread with a join time-out, so a request that waits for
				// more bytes fails the test instead of hanging it.
				Thread receiving = new Thread(connection.Receive) { IsBackground = true };
				receiving.Start();
				Assert.True(receiving.Join(10000), "no end: " + reply.Key);
				Assert.True(request.Failed, reply.Key);
				// EndsWith, since other bytes may go out before the command; the command itself
				// ends in CR LF.
				Assert.EndsWith(request.Command + "\r\n", Encoding.ASCII.GetString(((MemoryStream)connection.OutputStream).ToArray()));
			}
		}

		[Fact]
		public void APortThatCannotBeOpenedOrThatNoReceiverAnswersFailsTheConnect()
		{
			// cat throws away all input and never answers, so the port opens but identification
			// gets no reply.
			using (Receiver silent = new Receiver(program: "SYSTEM:\"cat > /dev/null\""))
			{
				Assert.True(silent.Device.Connect());
				AsyncRequest request = silent.Device.GetIdentificationAsync();
				// Complete still gets a notice: a time-out is reported through the same event as a
				// reply, with Failed and TimedOut set.
				Receiver.Complete(request);
				Assert.True(request.Failed);
				Assert.True(request.TimedOut);
				Assert.False(silent.Device.GetIdentification(request));
			}
			// No pty exists under this name, so Connect itself returns false.
			Assert.False(new Sp4Device(new SerialConnection(Path.Combine(Path.GetTempPath(), "COM99"), 19200)).Connect());
		}

		[Fact]
		public void AChainNotifiesEachStepAndItsEnd()
		{
			using (Receiver receiver = new Receiver())
			{
				Assert.True(receiver.Device.Connect());
				// Two commands make three notices: one for each step and one for the end.
				AsyncRequestChain chain = new AsyncRequestChain(receiver.Connection, "$PASHQ,RID", "$PASHQ,PRT");
				int notices = 0;
				ManualResetEvent ended = new ManualResetEvent(false);
				chain.AsyncResponseReceived += (sender, e) => { if (++notices == 3) ended.Set(); };
				chain.Send();
				Assert.True(ended.WaitOne(20000));
				// The pause gives a fourth notice time to arrive, so a count of three shows the
				// chain reports nothing after its end.
				Thread.Sleep(500);
				Assert.Equal(3, notices);
				Assert.True(chain.Succeeded);
			}
		}

		[Fact]
		public void CheckResponseAcceptsOnlyAReplyWithItsChecksum()
		{
			// The line end is dropped, text before '$' is skipped, and the hex digits may be in
			// either case.
			Assert.Equal("$PASHR,ACK", Sp4Device.CheckResponse("$PASHR,ACK*3D\r\n"));
			Assert.Equal("$PASHR,ACK", Sp4Device.CheckResponse("noise$PASHR,ACK*3d"));
			// A wrong digit, a single digit, a query instead of a reply, and empty input all give
			// null.
			Assert.Null(Sp4Device.CheckResponse("$PASHR,ACK*3E"));
			Assert.Null(Sp4Device.CheckResponse("$PASHR,ACK*3"));
			Assert.Null(Sp4Device.CheckResponse("$PASHQ,ACK*3D"));
			Assert.Null(Sp4Device.CheckResponse(""));
			// A "*" inside the body is passed over when its checksum does not match.
			string body = "PASHR,RID,A*B";
			// The checksum is the XOR of every character between '$' and the last '*', written as
			// two upper-case hex digits; the body's own '*' is included in it.
			byte checksum = 0;
			foreach (char c in body)
				checksum ^= (byte)c;
			Assert.Equal("$" + body, Sp4Device.CheckResponse("$" + body + "*" + checksum.ToString("X2")));
		}
	}
}
