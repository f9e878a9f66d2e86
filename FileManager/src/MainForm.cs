/*
 * Provides the main window of a two-pane file manager: the left list browses the local computer
 * and the right list browses a receiver device reached over a serial port, with copy (receiver to
 * computer) and delete (on either side). Load builds the local browser, restores the saved port
 * and baud rate, and creates the FileOperationManager that queues transfers and shows them in the
 * status list. Connect builds a SerialConnection, an Sp4Device and a ReceiverBrowser, then sends
 * an identification request whose response, like other device callbacks, arrives off the UI thread
 * and is re-posted with BeginInvoke. Every change of enabled controls goes through EnableUI and
 * the StateEnum values.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Reflection;

using FileTransfer;

namespace FileManager
{
	public class MainForm : Form
	{
		/// <summary>
		/// Set by the two Enter handlers and read by GetActiveListViewName as the last tie-breaker;
		/// stays null until either list view has had focus.
		/// </summary>
		private ListView lastFocusedListView = null;
		
		/// <summary>
		/// UpdateUI maps each value to a fixed set of enabled controls; Cancelling changes only the
		/// cursor and the cancel button and leaves the rest as Running set them.
		/// </summary>
		public enum StateEnum { Connecting, Connected, Disconnected, Running, Cancelling, }

		public MainForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			// Created after the designer setup because MainForm_Load reads LastCOM and
			// LastBaudRate from it.
			this.Settings = new Settings();
		}

		//
		// MainForm properties
		//
		private ReceiverBrowser RemoteBrowser { get; set; }
		/// <summary>
		/// Created once in MainForm_Load and kept for the life of the form, unlike the
		/// receiver-side objects, which are rebuilt on each connect attempt.
		/// </summary>
		private ComputerBrowser LocalBrowser { get; set; }
		/// <summary>
		/// Null until the first connect attempt, so the "is SerialConnection" checks in the combo
		/// box handlers are false and only the saved settings change.
		/// </summary>
		private AsyncConnection ReceiverConnection { get; set; }
		/// <summary>
		/// Null until the first connect attempt; refresh, connect and close all test for null
		/// before using it.
		/// </summary>
		private Device ConnectedDevice { get; set; }
		/// <summary>
		/// Shared by copy and delete: items are queued with AddCopyOperation or AddDeleteOperation,
		/// then Run starts them, and Completed returns the UI to Connected.
		/// </summary>
		private FileOperationManager OperationManager { get; set; }
		private Settings Settings { get; set; }


		#region MainForm events

		private void MainForm_Load(object sender, EventArgs e)
		{
			GarviRo.Diagnostics.LogFile.Settings.ApplicationName = "File Manager";

			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			this.Text += string.Format(" {0}.{1}.{2}", version.Major, version.Minor, version.Build);
				
			GarviRo.Diagnostics.LogFile.Default.WriteLine("Start: {0}", this.Text);

			// The system stays awake from here until RestorePowerSaving runs in
			// MainForm_FormClosed.
			DisablePowerSaving();
			
			receiverListView.SmallImageList = imageList;
			
			this.LocalBrowser = new ComputerBrowser(computerListView, computerPathTextBox);
			this.LocalBrowser.Start();
			computerListView.SmallImageList = imageList;
			
			// Setting the selection here fires the SelectedIndexChanged handlers, which save the
			// value back to Settings and call EnableUI(Disconnected). If the saved port is not
			// among the ports found, no port is selected and Connect stays disabled.
			UpdatePortComboBoxes(Settings.LastCOM);
			UpdatePortComboBoxes(Settings.LastBaudRate);
			
			// The status list runs in virtual mode, so statusListView_RetrieveVirtualItem asks
			// this manager for every row it draws.
			this.OperationManager = new FileOperationManager(statusListView);
			this.OperationManager.Completed += OperationManager_Completed;
			
			this.EnableUI(StateEnum.Disconnected);
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// With nothing running the form closes without a prompt. The default button is No, so
			// pressing Enter keeps the form open and the operations running.
			if (OperationManager.IsRunning)
			{
				if (DialogResult.Yes == MessageBox.Show(this, Properties.Resources.CancelRunningOperations,
				                                        this.Text, MessageBoxButtons.YesNo,
				                                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
					// allow to cancel without asking for confirmation
					OperationManager.Cancel();
				else
					e.Cancel = true;
			}
		}

		private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
		{	
			GarviRo.Diagnostics.LogFile.Default.WriteLine("Exit: {0}", this.Text);

			// Both checks are needed: the device is null if Connect was never pressed, and it may
			// already be disconnected.
			if (this.ConnectedDevice != null)
				if (this.ConnectedDevice.IsConnected)
					this.ConnectedDevice.Disconnect();
			
			RestorePowerSaving();
		}
		
		/// <summary>
		/// Also runs during MainForm_Load when the saved port is selected. The finally block always
		/// re-evaluates Connect, whether or not saving or reopening failed.
		/// </summary>
		private void portComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				try
				{
					string selectedPort = this.portComboBox.SelectedItem as string;
					this.Settings.SaveLastCOM(selectedPort);
				
					if (this.ReceiverConnection is SerialConnection)
						if (!string.IsNullOrEmpty(this.Settings.LastCOM))
				        {
							SerialPort comPort = (this.ReceiverConnection as SerialConnection).ComPort;
							// The connection is closed before PortName is changed, because
							// SerialPort does not accept a new port name while it is open. The
							// next connect attempt builds a new SerialConnection from Settings
							// anyway.
							if (this.Settings.LastCOM != comPort.PortName)
							{
								this.ReceiverConnection.Close();
								comPort.PortName = this.Settings.LastCOM;
							}
						}
				}
				catch (Exception exception)
				{
					MessageBox.Show(this, exception.Message);
				}
			}
			finally
			{
				EnableUI(StateEnum.Disconnected);
			}
		}
		
		private void baudRateComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				try
				{
					// With no item selected, SelectedItem is null and int.Parse throws; the catch
					// below shows that message instead of letting it escape the handler.
					int selectedBaudRate = int.Parse(this.baudRateComboBox.SelectedItem as string);
					this.Settings.SaveLastBaudRate(selectedBaudRate);

					if (this.ReceiverConnection is SerialConnection)
					{
						SerialPort comPort = (this.ReceiverConnection as SerialConnection).ComPort;
						if (selectedBaudRate != comPort.BaudRate)
						{
							this.ReceiverConnection.Close();
							comPort.BaudRate = selectedBaudRate;
						}
					}
				}
				catch (Exception exception)
				{
					MessageBox.Show(this, exception.Message);
				}
			}
			finally
			{
				EnableUI(StateEnum.Disconnected);
			}
		}
		
		void refreshToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.LocalBrowser.Refresh();
			// The local side is always refreshed; the receiver side only when a device is actually
			// connected.
			bool isDeviceConnected = this.RemoteBrowser != null && this.ConnectedDevice != null && this.ConnectedDevice.IsConnected;
			if (isDeviceConnected)
				this.RemoteBrowser.Refresh();
		}
		
		void ConnectButton_Click(object sender, EventArgs e)
		{
			try
			{
				// When connected, UpdateUI labels this button Refresh, so the same click either
				// refreshes both panes or starts a connection.
				bool isDeviceConnected = this.RemoteBrowser != null && this.ConnectedDevice != null && this.ConnectedDevice.IsConnected;
				if (isDeviceConnected)
				{	// already connected: refresh
					this.LocalBrowser.Refresh();
					this.RemoteBrowser.Refresh();
				}
				else
				{	// try to connect
					// Each attempt builds a fresh connection, device and browser chain; the
					// objects from an earlier attempt are replaced, not reused.
					this.ReceiverConnection = new SerialConnection(this.Settings.LastCOM, this.Settings.LastBaudRate);
					this.ConnectedDevice = new Sp4Device(this.ReceiverConnection);
					this.RemoteBrowser = new ReceiverBrowser(receiverListView, devicePathTextBox, this.ConnectedDevice);
					this.RemoteBrowser.DriveListRequestReceived += deviceBrowser_DriveListRequestReceived;

					// The manager must know the current browsers before any copy or delete is
					// queued, because the old ones are discarded on each attempt.
					this.OperationManager.SetBrowsers(this.RemoteBrowser, this.LocalBrowser);
					
					// Locks the controls and shows the wait cursor until the identification
					// response handler, or the failure branch below, sets a new state.
					EnableUI(StateEnum.Connecting);

					// check that we can basically do request/response cycles
					this.RemoteBrowser.ConnectedDevice.Connect();
					// Connect can return without opening the port, so IsConnected decides between
					// sending the identification request and showing the port error.
					if (this.RemoteBrowser.ConnectedDevice.IsConnected)
					{
						AsyncRequest req = this.ConnectedDevice.GetIdentificationAsync();
						// The handler is attached before Send so a response cannot arrive before
						// anyone listens for it.
						req.AsyncResponseReceived += deviceIdentification_AsyncResponseReceived;
						req.Send();
					}
					else
					{
						MessageBox.Show(this, string.Format(Properties.Resources.UnableToOpenPort, Settings.LastCOM),
						                Properties.Resources.Connect, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						EnableUI(StateEnum.Disconnected);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(this, exception.Message);
				// A connect attempt that throws leaves the controls ready for another.
				EnableUI(StateEnum.Disconnected);
			}
		}
		
		void deviceIdentification_AsyncResponseReceived(object sender, EventArgs e)
		{
			// On the first call from the connection thread this re-posts itself to the UI thread
			// and returns; the re-posted call sees InvokeRequired false and runs the body.
			if (this.InvokeRequired)
			{	// this happens in the context of the send/receive AsyncConnection thread 
				this.BeginInvoke(new System.Action(()=>deviceIdentification_AsyncResponseReceived(sender, e)));
				return;
			}
			
			try
			{
				AsyncRequest req = sender as AsyncRequest;
				req.Acknowledge();
				
				// Two separate failures are reported: no valid response at all, and a response
				// that GetIdentification does not accept. The remote browser starts only when both
				// checks pass.
				if (!req.Succeeded)
					MessageBox.Show(this, Properties.Resources.ReceiverBadResponse,
					                Properties.Resources.Connect, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				else
				{
					if (!this.ConnectedDevice.GetIdentification(req))
						MessageBox.Show(this, Properties.Resources.ReceiverUnknown,
						                Properties.Resources.Connect, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					else
						this.RemoteBrowser.Start();
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(this, exception.Message);
			}
			finally
			{
				// The state follows the port state, not the identification result, so an open port
				// with an unknown receiver still ends in Connected.
				EnableUI(this.RemoteBrowser.ConnectedDevice.IsConnected ? StateEnum.Connected : StateEnum.Disconnected);
			}
		}
		
		/// <summary>
		/// Raised by the ReceiverBrowser once its drive list request finishes; it is marshalled to
		/// the UI thread the same way as the identification response.
		/// </summary>
		void deviceBrowser_DriveListRequestReceived(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{	// this happens in the context of the send/receive AsyncConnection thread 
				this.BeginInvoke(new System.Action(()=>deviceBrowser_DriveListRequestReceived(sender, e)));
				return;
			}
			
			if (!this.RemoteBrowser.GetDriveListRequest.Succeeded)
				MessageBox.Show(this, Properties.Resources.ReceiverBadResponse,
				                Properties.Resources.Connect, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			
			EnableUI(this.RemoteBrowser.ConnectedDevice.IsConnected ? StateEnum.Connected : StateEnum.Disconnected);
		}

		/// <summary>
		/// Any exception is swallowed, so a failed disconnect leaves the controls as they were.
		/// </summary>
		private void DisconnectButton_Click(object sender, EventArgs e)
		{
			try
			{
				this.RemoteBrowser.ConnectedDevice.Disconnect();
				EnableUI(this.RemoteBrowser.ConnectedDevice.IsConnected ? StateEnum.Connected : StateEnum.Disconnected);
				// Runs after EnableUI so the old receiver listing disappears once the controls
				// show Disconnected.
				receiverListView.Items.Clear();
			}
			catch (Exception) {}
			// do nothing
		}
		
		/// <summary>
		/// The context menu opens only over file items; folders, drives and empty space get no
		/// menu.
		/// </summary>
		void receiverListView_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Right)
				{
					ListViewHitTestInfo hit = receiverListView.HitTest(e.X, e.Y);
					ListViewItem item = hit.Item;
					if (item != null)
						if (item.Tag is ReceiverFileItem)
							ReceiverContextMenuStrip.Show(Cursor.Position);
				}
			}
			catch (Exception) {}
			// do nothing
		}
		
		void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			AboutBox aboutBox = new AboutBox();
			aboutBox.ShowDialog();
		}
		
		void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		
		void copyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			CopySelectedItems();
		}

		void deleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			DeleteSelectedItems();
		}
		
		/// <summary>
		/// Every completion, cancelled or not, returns the controls to Connected.
		/// </summary>
		void OperationManager_Completed(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{	// this happens in the context of the send/receive AsyncConnection thread 
				this.BeginInvoke(new System.Action(()=>OperationManager_Completed(sender, e)));
				return;
			}
			EnableUI(StateEnum.Connected);
		}
		
		/// <summary>
		/// In virtual mode the list keeps no items itself; a new ListViewItem is built each time a
		/// row is requested.
		/// </summary>
		void statusListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			e.Item = OperationManager.GetListItem(e.ItemIndex).CreateItem();
		}
		
		/// <summary>
		/// Activating a local file does nothing; folders, drives and other entries navigate through
		/// their own ItemDoubleClick.
		/// </summary>
		void computerListView_ItemActivate(object sender, EventArgs e)
		{
			if (computerListView.SelectedItems.Count==1)
			{
				ListViewItem item = computerListView.SelectedItems[0];
				if (item.Tag is BrowserItem)
				{
					BrowserItem itemTag = (item.Tag as BrowserItem);
					if (itemTag is ComputerFileItem)
						return;
					itemTag.ItemDoubleClick();
				}
			}
		}

		/// <summary>
		/// Receiver navigation is refused while the operation manager is running, and the user is
		/// told so.
		/// </summary>
		void receiverListView_ItemActivate(object sender, EventArgs e)
		{	// double clicked
			if (receiverListView.SelectedItems.Count==1)
			{
				ListViewItem item = receiverListView.SelectedItems[0];
				if (item.Tag is BrowserItem)
				{
					BrowserItem itemTag = (item.Tag as BrowserItem);
					if (itemTag is ReceiverFileItem)
						return;
					if (OperationManager.IsRunning)
					{
						MessageBox.Show(this, Properties.Resources.BrowsingReceiverNotAllowed, this.Text,
						                MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}
					itemTag.ItemDoubleClick();
				}
			}
		}

		/// <summary>
		/// Rescans the ports each time the box is clicked. Clearing the items drops the selection,
		/// so EnableUI disables Connect until a port is picked again.
		/// </summary>
		void portComboBox_Click(object sender, EventArgs e)
		{
			UpdatePortComboBox();
			EnableUI(StateEnum.Disconnected);
		}
		
		/// <summary>
		/// The Cancelling state is set first so the wait cursor shows while Cancel runs; the
		/// Completed event later moves the UI to Connected.
		/// </summary>
		void cancelOperation_Click(object sender, EventArgs e)
		{
			EnableUI(StateEnum.Cancelling);
			this.OperationManager.Cancel();
		}
		#endregion
		
		/// <summary>
		/// Both Delete-key handlers call the same method, which picks the list by
		/// GetActiveListViewName rather than by the sender.
		/// </summary>
		void computerListView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
				DeleteSelectedItems();
		}

		void receiverListView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
				DeleteSelectedItems();
		}
		
		void ComputerDeleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			DeleteSelectedItems();
		}
		
		/// <summary>
		/// When the current folder fails the create-and-delete test, the menu click does nothing.
		/// </summary>
		void ComputerCreateDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (CanCreateComputerDirectory(LocalBrowser.BrowserPath))
			{
				CreateDirectoryForm createDirectoryForm = new CreateDirectoryForm(LocalBrowser.BrowserPath);
				if (createDirectoryForm.ShowDialog() == DialogResult.OK)
				{
					// select newly created directory, if it is still displayed
					SelectItem(computerListView, Path.GetFileName(createDirectoryForm.FullPath));
				}
			}
		}

		/// <summary>
		/// Wired to MouseDown in InitializeComponent, despite its name. Menu items follow the item
		/// type: a file enables Delete, a folder disables it, and drives, special folders and the
		/// go-up entry disable both. A BrowserItem of any other type leaves both items as they were
		/// last set.
		/// </summary>
		void computerListView_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Right)
				{
					// Each right-click creates and removes a scratch directory in the current
					// folder.
					bool canCreateDirectory = CanCreateComputerDirectory(LocalBrowser.BrowserPath);
					
					ListViewHitTestInfo hit = computerListView.HitTest(e.X, e.Y);
					if (hit.Item != null && hit.Item.Tag is BrowserItem)
					{
						if (hit.Item.Tag is ComputerFileItem)
						{
							CreateDirectoryToolStripMenuItem.Enabled = canCreateDirectory;
							DeleteComputerToolStripMenuItem.Enabled = true;
						}
						else if (hit.Item.Tag is ComputerFolderItem)
						{
							CreateDirectoryToolStripMenuItem.Enabled = canCreateDirectory;
							DeleteComputerToolStripMenuItem.Enabled = false;
						}
						else if (hit.Item.Tag is ComputerDriveItem || hit.Item.Tag is ComputerSpecialFolderItem || hit.Item.Tag is GoUpItem)
						{
							CreateDirectoryToolStripMenuItem.Enabled = false;
							DeleteComputerToolStripMenuItem.Enabled = false;
						}
					}
					else
					{
						CreateDirectoryToolStripMenuItem.Enabled = canCreateDirectory;
						DeleteComputerToolStripMenuItem.Enabled = false;
					}

					ComputerContextMenuStrip.Show(Cursor.Position);
				}
			}
			catch (Exception) {}
			// do nothing
		}

		void computerListView_Enter(object sender, EventArgs e)
		{	// remember last focused ListView
			lastFocusedListView = computerListView;
		}
		
		void receiverListView_Enter(object sender, EventArgs e)
		{	// remember last focused ListView
			lastFocusedListView = receiverListView;
		}
		
		/// <summary>
		/// Uses the Win32 SetThreadExecutionState flags; ES_CONTINUOUS keeps ES_SYSTEM_REQUIRED in
		/// force until it is reset. Any error is ignored.
		/// </summary>
		private void DisablePowerSaving()
		{
			try
			{
				Kernel32.SetThreadExecutionState(Kernel32.EXECUTION_STATE.ES_CONTINUOUS | Kernel32.EXECUTION_STATE.ES_SYSTEM_REQUIRED);
			}
			catch {}
		}

		/// <summary>
		/// ES_CONTINUOUS alone clears the system-required flag set in DisablePowerSaving.
		/// </summary>
		void RestorePowerSaving()
		{
			try
			{
				Kernel32.SetThreadExecutionState(Kernel32.EXECUTION_STATE.ES_CONTINUOUS);
			}
			catch {}
		}

		/// <summary>
		/// Callable from any thread; off the UI thread the update is queued with BeginInvoke and
		/// runs later.
		/// </summary>
		void EnableOperationControls(bool enable)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new System.Action(()=>EnableOperationControls(enable)));
				return;
			}
			
			UpdateControlsCom(enable);
		}

		/// <summary>
		/// Single entry point for state changes. Off the UI thread it returns at once and UpdateUI
		/// runs later on the UI thread, so callers cannot rely on the controls having changed when
		/// it returns.
		/// </summary>
		void EnableUI(StateEnum state)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new System.Action(()=>EnableUI(state)));
				return;
			}
			
			UpdateUI(state);
		}

		/// <summary>
		/// Must run on the UI thread; EnableUI makes sure of that. Values not listed only reset the
		/// cursor.
		/// </summary>
		void UpdateUI(StateEnum state)
		{
			switch (state)
			{
				case StateEnum.Connecting:
					this.UseWaitCursor = true;
				
					this.connectButton.Text = Properties.Resources.Connect;
					this.connectButton.Enabled = false;
					this.portComboBox.Enabled = false;
					this.baudRateComboBox.Enabled = false;
					this.DisconnectButton.Enabled = false;
					this.copyButton.Enabled = this.CopyMenuItem.Enabled = this.copyToolStripMenuItem.Enabled = false;
			        this.deleteButton.Enabled = this.DeleteMenuItem.Enabled = this.deleteToolStripMenuItem.Enabled = false;
					this.cancelOperation.Enabled = false;
					break;
				case StateEnum.Connected:
					this.UseWaitCursor = false;
				
					this.connectButton.Text = Properties.Resources.Refresh;
					this.connectButton.Enabled = true;
					this.portComboBox.Enabled = false;
					this.baudRateComboBox.Enabled = false;
					this.DisconnectButton.Enabled = true;
					this.copyButton.Enabled = this.CopyMenuItem.Enabled = this.copyToolStripMenuItem.Enabled = true;
			        this.deleteButton.Enabled = this.DeleteMenuItem.Enabled = this.deleteToolStripMenuItem.Enabled = true;
					this.cancelOperation.Enabled = false;
					break;
				case StateEnum.Disconnected:
					this.UseWaitCursor = false;
				
					this.connectButton.Text = Properties.Resources.Connect;
					// Both selections are needed: with a port chosen but no baud rate (index -1)
					// Connect stays disabled.
					this.connectButton.Enabled = (portComboBox.SelectedIndex != -1) && (baudRateComboBox.SelectedIndex != -1);
					this.portComboBox.Enabled = true;
					this.baudRateComboBox.Enabled = true;
					this.DisconnectButton.Enabled = false;
					this.copyButton.Enabled = this.CopyMenuItem.Enabled = this.copyToolStripMenuItem.Enabled = false;
			        this.deleteButton.Enabled = this.DeleteMenuItem.Enabled = this.deleteToolStripMenuItem.Enabled = true;
					this.cancelOperation.Enabled = false;
					break;
				case StateEnum.Running:
					this.UseWaitCursor = false;
				
					this.connectButton.Text = Properties.Resources.Refresh;
					this.connectButton.Enabled = false;
					this.portComboBox.Enabled = false;
					this.baudRateComboBox.Enabled = false;
					this.DisconnectButton.Enabled = false;
					this.copyButton.Enabled = this.CopyMenuItem.Enabled = this.copyToolStripMenuItem.Enabled = true;
			        this.deleteButton.Enabled = this.DeleteMenuItem.Enabled = this.deleteToolStripMenuItem.Enabled = true;
					this.cancelOperation.Enabled = true;
					break;
				case StateEnum.Cancelling:
					// Only the cursor and the cancel button change, so the Running layout stays on
					// screen while cancelling.
					this.UseWaitCursor = true;
					this.cancelOperation.Enabled = false;
					break;
				default:
					this.UseWaitCursor = false;
					break;
			}
			
			// Pumps the message queue so the new control states paint at once; this can also run
			// other queued handlers before UpdateUI returns.
			Application.DoEvents();
		}

		/// <summary>
		/// true gives the connected layout (Refresh label, Disconnect on, port and baud boxes off),
		/// false the reverse. Exceptions are swallowed.
		/// </summary>
		void UpdateControlsCom(bool enable)
		{
			try
			{
				this.connectButton.Text = enable ? Properties.Resources.Refresh : Properties.Resources.Connect;
				this.DisconnectButton.Enabled = enable;
				
				this.portComboBox.Enabled = !enable;
				this.baudRateComboBox.Enabled = !enable;
				
				Application.DoEvents();
			}
			catch (Exception) {}
		}

		/// <summary>
		/// Probes COM1 up to the configured maximum with GetDefaultCommConfig and lists each name
		/// for which the call succeeds. The box is sorted as text, so with ports COM2 and COM10
		/// found, COM10 is listed first.
		/// </summary>
		void UpdatePortComboBox()
		{
			Kernel32.COMMCONFIG comm = new Kernel32.COMMCONFIG();
			// size starts as the size of the structure and is passed by reference on every probe.
			uint size = (uint)Marshal.SizeOf(comm);

			portComboBox.Items.Clear();

			for (int i=1; i<=Properties.Settings.Default.MaxComPortNumber; i++)
			{
				string comPortName = string.Format("COM{0}", i);
				bool result = Kernel32.GetDefaultCommConfig(comPortName, ref comm, ref size);
				if (result)
				    portComboBox.Items.Add(comPortName);
			}
			Application.DoEvents();
		}
		
		/// <summary>
		/// The port list is rebuilt before the saved name is selected, so only a port that exists
		/// now can be chosen.
		/// </summary>
		private void UpdatePortComboBoxes(string portName)
		{
			UpdatePortComboBox();
		    portComboBox.SelectedItem = portName;
			Application.DoEvents();
		}
		
		/// <summary>
		/// The baud rate items are strings, so the saved number is matched by its text, for example
		/// 9600 as "9600".
		/// </summary>
		void UpdatePortComboBoxes(int baudRate)
		{
		    baudRateComboBox.SelectedItem = baudRate.ToString();
			Application.DoEvents();
		}
		
		/// <summary>
		/// Refreshes the local browser whatever list is passed. FindItemWithText returns the first
		/// item whose text starts with the name, and if nothing matches the method returns without
		/// changing the selection.
		/// </summary>
		void SelectItem(ListView listView, string name)
		{
			LocalBrowser.Refresh();
			ListViewItem item = listView.FindItemWithText(name);
	        if (item == null)
	            return;
	        
	        listView.EnsureVisible(item.Index);
	        listView.Items[item.Index].Selected = true;
	        listView.Select();
		}

		/// <summary>
		/// Checks in order: the only list with a selection, then the only focused list, then the
		/// last focused one, then the receiver list. For example, with items selected in both lists
		/// and focus on the Copy button, neither list is focused, so the list entered last wins.
		/// </summary>
		string GetActiveListViewName()
		{
			ListView activeListView = null;
			if (computerListView.SelectedItems.Count > 0 && receiverListView.SelectedItems.Count==0)
				activeListView = computerListView;
			else if (computerListView.SelectedItems.Count == 0 && receiverListView.SelectedItems.Count > 0)
				activeListView = receiverListView;
			else if (computerListView.Focused && !receiverListView.Focused)
				activeListView = computerListView;
			else if (!computerListView.Focused && receiverListView.Focused)
				activeListView = receiverListView;
			else if (lastFocusedListView != null)
				activeListView = lastFocusedListView;
			else
				activeListView = receiverListView;	// just in case
			
			// return name of active listview
			return activeListView.Name;
		}

		/// <summary>
		/// Copying goes only from receiver to computer. From the computer list an empty list is
		/// passed, and CopyReceiverFiles then shows the select-a-file message.
		/// </summary>
		void CopySelectedItems()
		{
			// remove items that are no RemoteFileItems
			string activeListViewName = GetActiveListViewName();
			if (activeListViewName == receiverListView.Name)
			{
				List<ReceiverFileItem> selectedItems = new List<ReceiverFileItem>();
				foreach(ListViewItem item in receiverListView.SelectedItems)
					if (item.Tag is ReceiverFileItem)
						selectedItems.Add(item.Tag as ReceiverFileItem);
				CopyReceiverFiles(selectedItems);
			}
			else
				// Not copying a file is different than copying no file!!!
				// Therefore, clearing all copied files if the selected ones
				// are not all of type ReceiverFileItem.
				CopyReceiverFiles(new List<ReceiverFileItem>());
		}
		
		/// <summary>
		/// Only file items are collected, so a selection of folders alone produces an empty list
		/// and the select-a-file message.
		/// </summary>
		void DeleteSelectedItems()
		{
			string activeListViewName = GetActiveListViewName();
			if (activeListViewName == computerListView.Name)
			{
				List<ComputerFileItem> selectedItems = new List<ComputerFileItem>();
				foreach(ListViewItem item in computerListView.SelectedItems)
					if (item.Tag is ComputerFileItem)
						selectedItems.Add(item.Tag as ComputerFileItem);
				DeleteComputerFiles(selectedItems);
			}
			else if (activeListViewName == receiverListView.Name)
			{
				List<ReceiverFileItem> selectedItems = new List<ReceiverFileItem>();
				foreach(ListViewItem item in receiverListView.SelectedItems)
					if (item.Tag is ReceiverFileItem)
						selectedItems.Add(item.Tag as ReceiverFileItem);
				DeleteReceiverFiles(selectedItems);
			}
		}

		/// <summary>
		/// Checks for a destination folder, finds name clashes there, asks once about all clashes,
		/// queues the remaining files and starts the manager.
		/// </summary>
		void CopyReceiverFiles(List<ReceiverFileItem> selectedItems)
		{
			if (selectedItems.Any())
			{
				if (string.IsNullOrEmpty(LocalBrowser.BrowserPath))
				{
					MessageBox.Show(this, Properties.Resources.PleaseSelectDestinationFolder,
					                selectedItems.Count == 1 ? Properties.Resources.CopyReceiverFileTitle : Properties.Resources.CopyReceiverMultipleFilesTitle,
					                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				List<ReceiverFileItem> conflictItems = new List<ReceiverFileItem>();
				foreach(ReceiverFileItem selectedItem in selectedItems)
				{
					// A clash is a local file with the same name in the destination folder; the
					// remote directory part is ignored.
					if (ComputerDestFileExists(selectedItem.File, LocalBrowser.BrowserPath))
						conflictItems.Add(selectedItem);
				}
				
				if (conflictItems.Any())
				{
					DialogResult result = DialogResult.None;
					// The dialog buttons depend on the counts: with 5 files selected and 2
					// clashing, the user sees YesNoCancel. When every selected file clashes, only
					// YesNo is offered.
					if (conflictItems.Count == 1)
						result = MessageBox.Show(this, string.Format(Properties.Resources.CopyFileConfirm, Path.GetFileName(conflictItems.First().File.FileName)),
						                         selectedItems.Count == 1 ? Properties.Resources.CopyReceiverFileTitle : Properties.Resources.CopyReceiverMultipleFilesTitle,
						                         selectedItems.Count == 1 ? MessageBoxButtons.YesNo : MessageBoxButtons.YesNoCancel,
						                         MessageBoxIcon.Question);
					else
						result = MessageBox.Show(this, string.Format(Properties.Resources.CopyMultipleFilesConfirm, conflictItems.Count),
						                         Properties.Resources.CopyReceiverMultipleFilesTitle,
						                         selectedItems.Count == conflictItems.Count ? MessageBoxButtons.YesNo : MessageBoxButtons.YesNoCancel,
						                         MessageBoxIcon.Warning);
					
					// Yes keeps every file, so clashing files are copied over the local ones. No
					// drops only the clashes (5 selected, 2 clashing leaves 3). Cancel, or closing
					// the dialog, drops all.
					switch (result)
					{
						case DialogResult.Yes:
							break;
						case DialogResult.No:
							selectedItems.RemoveAll((ReceiverFileItem selectItem) => {
							                        	return conflictItems.Contains(selectItem);
							                        });
							break;
						case DialogResult.Cancel:
						default:
							selectedItems.Clear();
							break;
					}
				}

				if (selectedItems.Any())
				{
					foreach(ReceiverFileItem selectedItem in selectedItems)
					{
						OperationManager.AddCopyOperation(selectedItem.File, LocalBrowser.BrowserPath);
					}
					
					// The UI switches to Running only if Run reports that it started; the queued
					// items were added before Run.
					if (this.OperationManager.Run())
						EnableUI(StateEnum.Running);
				}
			}
			else
				MessageBox.Show(this, Properties.Resources.PleaseSelectFile, Properties.Resources.CopyReceiverFileTitle,
				                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
		
		/// <summary>
		/// Local deletes run at once on the UI thread, not through the operation manager. A failing
		/// file does not stop the loop; failures are counted and reported in one message.
		/// </summary>
		void DeleteComputerFiles(List<ComputerFileItem> selectedItems)
		{
			if (selectedItems.Any())
			{
				DialogResult result = DialogResult.None;
				if (selectedItems.Count == 1)
					result = MessageBox.Show(this, string.Format(Properties.Resources.DeleteFileConfirm, selectedItems.First().File.Name),
					                         Properties.Resources.DeleteComputerFileTitle,
					                         MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				else
					result = MessageBox.Show(this, string.Format(Properties.Resources.DeleteMultipleFilesConfirm, selectedItems.Count),
					                         Properties.Resources.DeleteComputerMultipleFilesTitle,
					                         MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				
				if (result == DialogResult.Yes)
				{
					List<ComputerFileItem> errorItems = new List<ComputerFileItem>();
					foreach (ComputerFileItem selectedItem in selectedItems)
					{
						try
						{
							// File.Delete does not throw for a file that is already gone, so such
							// a file counts as deleted.
							File.Delete(selectedItem.File.FullName);
						}
						catch (Exception)
						{
							errorItems.Add(selectedItem);
						}
					}

					if (errorItems.Any())
					{
						if (errorItems.Count == 1)
							MessageBox.Show(this, string.Format(Properties.Resources.DeleteFileError, errorItems.First().File.Name),
							                selectedItems.Count == 1 ? Properties.Resources.DeleteComputerFileTitle : Properties.Resources.DeleteComputerMultipleFilesTitle,
							                MessageBoxButtons.OK,
							                MessageBoxIcon.Error);
						else
							MessageBox.Show(this, string.Format(Properties.Resources.DeleteMultipleFilesError, errorItems.Count),
							                selectedItems.Count == 1 ? Properties.Resources.DeleteComputerFileTitle : Properties.Resources.DeleteComputerMultipleFilesTitle,
							                MessageBoxButtons.OK,
							                MessageBoxIcon.Error);
					}

					// The list is refreshed even when some deletes failed, so it shows what is
					// actually left.
					LocalBrowser.Refresh();
				}
			}
			else
				MessageBox.Show(this, Properties.Resources.PleaseSelectFile, Properties.Resources.DeleteComputerFileTitle,
				                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
		
		/// <summary>
		/// Receiver deletes are queued on the operation manager and run through it, so the receiver
		/// list is not refreshed here.
		/// </summary>
		void DeleteReceiverFiles(List<ReceiverFileItem> selectedItems)
		{
			if (selectedItems.Any())
			{
				DialogResult result = DialogResult.None;
				if (selectedItems.Count == 1)
					result = MessageBox.Show(this, string.Format(Properties.Resources.DeleteFileConfirm, Path.GetFileName(selectedItems.First().File.FileName)),
					                         Properties.Resources.DeleteReceiverFileTitle,
					                         MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				else
					result = MessageBox.Show(this, string.Format(Properties.Resources.DeleteMultipleFilesConfirm, selectedItems.Count),
					                         Properties.Resources.DeleteReceiverMultipleFilesTitle,
					                         MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

				if (result == DialogResult.Yes)
				{
					foreach (ReceiverFileItem selectedItem in selectedItems)
					{
						OperationManager.AddDeleteOperation(selectedItem.File);
					}

					if (this.OperationManager.Run())
						EnableUI(StateEnum.Running);
				}
			}
			else
				MessageBox.Show(this, Properties.Resources.PleaseSelectFile, Properties.Resources.DeleteReceiverFileTitle,
				                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
		
		/// <summary>
		/// Tries to create and delete a directory in the specified folder.
		/// </summary>
		/// <param name="baseDirectoryPath">Folder to check.</param>
		/// <returns>True on success.</returns>
		private bool CanCreateComputerDirectory(string baseDirectoryPath)
		{
			try
			{
				// A null or empty path returns false without touching the disk.
				if (string.IsNullOrEmpty(baseDirectoryPath))
					return false;
				// A name that is not there yet, so that no folder of the user's is removed.
				string directoryPath = Path.Combine(baseDirectoryPath, Path.GetRandomFileName());
				Directory.CreateDirectory(directoryPath);
				Directory.Delete(directoryPath);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		
		/// <summary>
		/// Builds the destination path from the folder and the file name part of the remote name.
		/// For example, "DATA/LOG1.TXT" and "C:\Temp" give "C:\Temp\LOG1.TXT". Any error is traced
		/// and reported as no clash, so no overwrite question is asked for that file.
		/// </summary>
		private bool ComputerDestFileExists(RemoteFileInfo remoteFileInfo, string destFolder)
		{
			try
			{
				string destFilePath = Path.Combine(destFolder, Path.GetFileName(remoteFileInfo.FileName));
				return File.Exists(destFilePath);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
				return false;
			}
		}

		#region Windows Forms Designer generated code

		/// <summary>
		/// Holds the image list and both context menus created with it in InitializeComponent, and
		/// is disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem displayToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem actionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Sorted as text and set to DropDownList, so only the scanned port names can be chosen.
		/// </summary>
		private System.Windows.Forms.ComboBox portComboBox;
		private System.Windows.Forms.Button connectButton;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.StatusStrip statusStrip;
		/// <summary>
		/// Each item's Tag holds a BrowserItem, and the handlers branch on its subtype.
		/// </summary>
		private System.Windows.Forms.ListView computerListView;
		private System.Windows.Forms.ColumnHeader filename;
		private System.Windows.Forms.ColumnHeader fileSize;
		private System.Windows.Forms.ColumnHeader fileType;
		private System.Windows.Forms.ListView receiverListView;
		private System.Windows.Forms.ColumnHeader receiverFilename;
		private System.Windows.Forms.ColumnHeader receiverFileSize;
		private System.Windows.Forms.ColumnHeader receiverFileType;
		private System.Windows.Forms.ColumnHeader receiverLastModified;
		/// <summary>
		/// Runs in virtual mode; its rows come from OperationManager.GetListItem.
		/// </summary>
		private System.Windows.Forms.ListView statusListView;
		private System.Windows.Forms.ColumnHeader statusFilename;
		private System.Windows.Forms.ColumnHeader statusSize;
		private System.Windows.Forms.ColumnHeader statusAction;
		private System.Windows.Forms.ColumnHeader statusStatus;
		private System.Windows.Forms.ColumnHeader lastModified;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
		private System.Windows.Forms.Button copyButton;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private System.Windows.Forms.ContextMenuStrip ReceiverContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem CopyMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem DeleteMenuItem;
		private System.Windows.Forms.ColumnHeader statusProgress;
		private System.Windows.Forms.TextBox computerPathTextBox;
		private System.Windows.Forms.TextBox devicePathTextBox;
		private System.Windows.Forms.Button DisconnectButton;
		/// <summary>
		/// Filled from resource strings that baudRateComboBox_SelectedIndexChanged parses with
		/// int.Parse.
		/// </summary>
		private System.Windows.Forms.ComboBox baudRateComboBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button cancelOperation;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.ContextMenuStrip ComputerContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem CreateDirectoryToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem DeleteComputerToolStripMenuItem;
		private System.Windows.Forms.ColumnHeader statusTransferred;

		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components is null if InitializeComponent never ran, so it is checked before Dispose
			// is called.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.computerPathTextBox = new System.Windows.Forms.TextBox();
			this.computerListView = new System.Windows.Forms.ListView();
			this.filename = new System.Windows.Forms.ColumnHeader();
			this.fileSize = new System.Windows.Forms.ColumnHeader();
			this.fileType = new System.Windows.Forms.ColumnHeader();
			this.lastModified = new System.Windows.Forms.ColumnHeader();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.devicePathTextBox = new System.Windows.Forms.TextBox();
			this.receiverListView = new System.Windows.Forms.ListView();
			this.receiverFilename = new System.Windows.Forms.ColumnHeader();
			this.receiverFileSize = new System.Windows.Forms.ColumnHeader();
			this.receiverFileType = new System.Windows.Forms.ColumnHeader();
			this.receiverLastModified = new System.Windows.Forms.ColumnHeader();
			this.statusListView = new System.Windows.Forms.ListView();
			this.statusFilename = new System.Windows.Forms.ColumnHeader();
			this.statusSize = new System.Windows.Forms.ColumnHeader();
			this.statusAction = new System.Windows.Forms.ColumnHeader();
			this.statusStatus = new System.Windows.Forms.ColumnHeader();
			this.statusProgress = new System.Windows.Forms.ColumnHeader();
			this.statusTransferred = new System.Windows.Forms.ColumnHeader();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.portComboBox = new System.Windows.Forms.ComboBox();
			this.baudRateComboBox = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.connectButton = new System.Windows.Forms.Button();
			this.DisconnectButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.copyButton = new System.Windows.Forms.Button();
			this.deleteButton = new System.Windows.Forms.Button();
			this.cancelOperation = new System.Windows.Forms.Button();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.displayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.actionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.ReceiverContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.CopyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.DeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ComputerContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.CreateDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.DeleteComputerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.ReceiverContextMenuStrip.SuspendLayout();
			this.ComputerContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.splitContainer1);
			this.panel1.Controls.Add(this.statusStrip);
			this.panel1.Controls.Add(this.flowLayoutPanel1);
			this.panel1.Controls.Add(this.menuStrip1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
			this.splitContainer1.Panel2.Controls.Add(this.statusListView);
			// 
			// splitContainer2
			// 
			resources.ApplyResources(this.splitContainer2, "splitContainer2");
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Panel1.Controls.Add(this.tableLayoutPanel1);
			this.splitContainer2.Panel2.Controls.Add(this.tableLayoutPanel2);
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.computerPathTextBox, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.computerListView, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// computerPathTextBox
			// 
			this.computerPathTextBox.BackColor = System.Drawing.SystemColors.ScrollBar;
			resources.ApplyResources(this.computerPathTextBox, "computerPathTextBox");
			this.computerPathTextBox.Name = "computerPathTextBox";
			this.computerPathTextBox.ReadOnly = true;
			// 
			// computerListView
			// 
			this.computerListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.filename,
									this.fileSize,
									this.fileType,
									this.lastModified});
			resources.ApplyResources(this.computerListView, "computerListView");
			this.computerListView.FullRowSelect = true;
			this.computerListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.computerListView.HideSelection = false;
			this.computerListView.Name = "computerListView";
			this.computerListView.UseCompatibleStateImageBehavior = false;
			this.computerListView.View = System.Windows.Forms.View.Details;
			this.computerListView.ItemActivate += new System.EventHandler(this.computerListView_ItemActivate);
			this.computerListView.Enter += new System.EventHandler(this.computerListView_Enter);
			this.computerListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.computerListView_KeyDown);
			this.computerListView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.computerListView_MouseClick);
			// 
			// filename
			// 
			resources.ApplyResources(this.filename, "filename");
			// 
			// fileSize
			// 
			resources.ApplyResources(this.fileSize, "fileSize");
			// 
			// fileType
			// 
			resources.ApplyResources(this.fileType, "fileType");
			// 
			// lastModified
			// 
			resources.ApplyResources(this.lastModified, "lastModified");
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.devicePathTextBox, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.receiverListView, 0, 1);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// devicePathTextBox
			// 
			this.devicePathTextBox.BackColor = System.Drawing.SystemColors.ScrollBar;
			resources.ApplyResources(this.devicePathTextBox, "devicePathTextBox");
			this.devicePathTextBox.Name = "devicePathTextBox";
			this.devicePathTextBox.ReadOnly = true;
			// 
			// receiverListView
			// 
			this.receiverListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.receiverListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.receiverFilename,
									this.receiverFileSize,
									this.receiverFileType,
									this.receiverLastModified});
			resources.ApplyResources(this.receiverListView, "receiverListView");
			this.receiverListView.FullRowSelect = true;
			this.receiverListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.receiverListView.HideSelection = false;
			this.receiverListView.Name = "receiverListView";
			this.receiverListView.UseCompatibleStateImageBehavior = false;
			this.receiverListView.View = System.Windows.Forms.View.Details;
			this.receiverListView.ItemActivate += new System.EventHandler(this.receiverListView_ItemActivate);
			this.receiverListView.Enter += new System.EventHandler(this.receiverListView_Enter);
			this.receiverListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.receiverListView_KeyDown);
			this.receiverListView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.receiverListView_MouseClick);
			// 
			// receiverFilename
			// 
			resources.ApplyResources(this.receiverFilename, "receiverFilename");
			// 
			// receiverFileSize
			// 
			resources.ApplyResources(this.receiverFileSize, "receiverFileSize");
			// 
			// receiverFileType
			// 
			resources.ApplyResources(this.receiverFileType, "receiverFileType");
			// 
			// receiverLastModified
			// 
			resources.ApplyResources(this.receiverLastModified, "receiverLastModified");
			// 
			// statusListView
			// 
			this.statusListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.statusFilename,
									this.statusSize,
									this.statusAction,
									this.statusStatus,
									this.statusProgress,
									this.statusTransferred});
			resources.ApplyResources(this.statusListView, "statusListView");
			this.statusListView.FullRowSelect = true;
			this.statusListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.statusListView.Name = "statusListView";
			this.statusListView.UseCompatibleStateImageBehavior = false;
			this.statusListView.View = System.Windows.Forms.View.Details;
			this.statusListView.VirtualMode = true;
			this.statusListView.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.statusListView_RetrieveVirtualItem);
			// 
			// statusFilename
			// 
			resources.ApplyResources(this.statusFilename, "statusFilename");
			// 
			// statusSize
			// 
			resources.ApplyResources(this.statusSize, "statusSize");
			// 
			// statusAction
			// 
			resources.ApplyResources(this.statusAction, "statusAction");
			// 
			// statusStatus
			// 
			resources.ApplyResources(this.statusStatus, "statusStatus");
			// 
			// statusProgress
			// 
			resources.ApplyResources(this.statusProgress, "statusProgress");
			// 
			// statusTransferred
			// 
			resources.ApplyResources(this.statusTransferred, "statusTransferred");
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.toolStripStatusLabel1});
			resources.ApplyResources(this.statusStrip, "statusStrip");
			this.statusStrip.Name = "statusStrip";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Controls.Add(this.label1);
			this.flowLayoutPanel1.Controls.Add(this.portComboBox);
			this.flowLayoutPanel1.Controls.Add(this.baudRateComboBox);
			this.flowLayoutPanel1.Controls.Add(this.label3);
			this.flowLayoutPanel1.Controls.Add(this.connectButton);
			this.flowLayoutPanel1.Controls.Add(this.DisconnectButton);
			this.flowLayoutPanel1.Controls.Add(this.label2);
			this.flowLayoutPanel1.Controls.Add(this.copyButton);
			this.flowLayoutPanel1.Controls.Add(this.deleteButton);
			this.flowLayoutPanel1.Controls.Add(this.cancelOperation);
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// portComboBox
			// 
			this.portComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.portComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.portComboBox, "portComboBox");
			this.portComboBox.Name = "portComboBox";
			this.portComboBox.Sorted = true;
			this.portComboBox.SelectedIndexChanged += new System.EventHandler(this.portComboBox_SelectedIndexChanged);
			this.portComboBox.Click += new System.EventHandler(this.portComboBox_Click);
			// 
			// baudRateComboBox
			// 
			this.baudRateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.baudRateComboBox.FormattingEnabled = true;
			this.baudRateComboBox.Items.AddRange(new object[] {
									resources.GetString("baudRateComboBox.Items"),
									resources.GetString("baudRateComboBox.Items1"),
									resources.GetString("baudRateComboBox.Items2"),
									resources.GetString("baudRateComboBox.Items3"),
									resources.GetString("baudRateComboBox.Items4"),
									resources.GetString("baudRateComboBox.Items5"),
									resources.GetString("baudRateComboBox.Items6"),
									resources.GetString("baudRateComboBox.Items7"),
									resources.GetString("baudRateComboBox.Items8"),
									resources.GetString("baudRateComboBox.Items9"),
									resources.GetString("baudRateComboBox.Items10"),
									resources.GetString("baudRateComboBox.Items11")});
			resources.ApplyResources(this.baudRateComboBox, "baudRateComboBox");
			this.baudRateComboBox.Name = "baudRateComboBox";
			this.baudRateComboBox.SelectedIndexChanged += new System.EventHandler(this.baudRateComboBox_SelectedIndexChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// connectButton
			// 
			resources.ApplyResources(this.connectButton, "connectButton");
			this.connectButton.Name = "connectButton";
			this.connectButton.UseVisualStyleBackColor = true;
			this.connectButton.Click += new System.EventHandler(this.ConnectButton_Click);
			// 
			// DisconnectButton
			// 
			resources.ApplyResources(this.DisconnectButton, "DisconnectButton");
			this.DisconnectButton.Name = "DisconnectButton";
			this.DisconnectButton.UseVisualStyleBackColor = true;
			this.DisconnectButton.Click += new System.EventHandler(this.DisconnectButton_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// copyButton
			// 
			resources.ApplyResources(this.copyButton, "copyButton");
			this.copyButton.Name = "copyButton";
			this.copyButton.UseVisualStyleBackColor = true;
			this.copyButton.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
			// 
			// cancelOperation
			// 
			resources.ApplyResources(this.cancelOperation, "cancelOperation");
			this.cancelOperation.Name = "cancelOperation";
			this.cancelOperation.UseVisualStyleBackColor = true;
			this.cancelOperation.Click += new System.EventHandler(this.cancelOperation_Click);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.fileToolStripMenuItem,
									this.displayToolStripMenuItem,
									this.actionToolStripMenuItem,
									this.helpToolStripMenuItem});
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Name = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// displayToolStripMenuItem
			// 
			this.displayToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.refreshToolStripMenuItem});
			this.displayToolStripMenuItem.Name = "displayToolStripMenuItem";
			resources.ApplyResources(this.displayToolStripMenuItem, "displayToolStripMenuItem");
			// 
			// refreshToolStripMenuItem
			// 
			this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
			resources.ApplyResources(this.refreshToolStripMenuItem, "refreshToolStripMenuItem");
			this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
			// 
			// actionToolStripMenuItem
			// 
			this.actionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.copyToolStripMenuItem,
									this.deleteToolStripMenuItem});
			this.actionToolStripMenuItem.Name = "actionToolStripMenuItem";
			resources.ApplyResources(this.actionToolStripMenuItem, "actionToolStripMenuItem");
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.White;
			this.imageList.Images.SetKeyName(0, "Unknown.png");
			this.imageList.Images.SetKeyName(1, "Parent.png");
			this.imageList.Images.SetKeyName(2, "OSDisk.png");
			this.imageList.Images.SetKeyName(3, "FixedDisk.png");
			this.imageList.Images.SetKeyName(4, "Network.png");
			this.imageList.Images.SetKeyName(5, "Removable.png");
			this.imageList.Images.SetKeyName(6, "Folder.png");
			this.imageList.Images.SetKeyName(7, "File.png");
			this.imageList.Images.SetKeyName(8, "Desktop.png");
			this.imageList.Images.SetKeyName(9, "MyDocuments.png");
			this.imageList.Images.SetKeyName(10, "MyDocuments2.png");
			// 
			// ReceiverContextMenuStrip
			// 
			this.ReceiverContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.CopyMenuItem,
									this.toolStripSeparator1,
									this.DeleteMenuItem});
			this.ReceiverContextMenuStrip.Name = "ReceiverContextMenuStrip";
			this.ReceiverContextMenuStrip.ShowImageMargin = false;
			resources.ApplyResources(this.ReceiverContextMenuStrip, "ReceiverContextMenuStrip");
			// 
			// CopyMenuItem
			// 
			this.CopyMenuItem.Name = "CopyMenuItem";
			resources.ApplyResources(this.CopyMenuItem, "CopyMenuItem");
			this.CopyMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// DeleteMenuItem
			// 
			this.DeleteMenuItem.Name = "DeleteMenuItem";
			resources.ApplyResources(this.DeleteMenuItem, "DeleteMenuItem");
			this.DeleteMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
			// 
			// ComputerContextMenuStrip
			// 
			this.ComputerContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.CreateDirectoryToolStripMenuItem,
									this.toolStripSeparator2,
									this.DeleteComputerToolStripMenuItem});
			this.ComputerContextMenuStrip.Name = "ComputerContextMenuStrip";
			resources.ApplyResources(this.ComputerContextMenuStrip, "ComputerContextMenuStrip");
			// 
			// CreateDirectoryToolStripMenuItem
			// 
			this.CreateDirectoryToolStripMenuItem.Name = "CreateDirectoryToolStripMenuItem";
			resources.ApplyResources(this.CreateDirectoryToolStripMenuItem, "CreateDirectoryToolStripMenuItem");
			this.CreateDirectoryToolStripMenuItem.Click += new System.EventHandler(this.ComputerCreateDirectoryToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// DeleteComputerToolStripMenuItem
			// 
			this.DeleteComputerToolStripMenuItem.Name = "DeleteComputerToolStripMenuItem";
			resources.ApplyResources(this.DeleteComputerToolStripMenuItem, "DeleteComputerToolStripMenuItem");
			this.DeleteComputerToolStripMenuItem.Click += new System.EventHandler(this.ComputerDeleteToolStripMenuItem_Click);
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Name = "MainForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ReceiverContextMenuStrip.ResumeLayout(false);
			this.ComputerContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
