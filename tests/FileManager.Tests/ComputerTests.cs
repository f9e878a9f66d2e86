using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using GarviRo.Diagnostics;
using Xunit;

namespace FileManager.Tests
{
	/// <summary>
	/// The PC side and the window: browsing, creating a folder, the port list and the remembered
	/// port and speed, the port settings, and the log file.
	/// </summary>
	public class ComputerTests
	{
		[Fact]
		public void ThePcListShowsTheRootAndFoldersOpenAndGoUp()
		{
			// A unique temp folder per run, so parallel or repeated runs never see each other's
			// files; it is deleted at the end.
			string folder = Path.Combine(Path.GetTempPath(), "pc-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
			File.WriteAllText(Path.Combine(folder, "file.txt"), "text");
			ListView listView = new ListView();
			TextBox pathBox = new TextBox();
			ComputerBrowser browser = new ComputerBrowser(listView, pathBox);

			browser.Start();
			Assert.Equal("Computer", pathBox.Text);
			// The root list starts with the Desktop and the Documents (Personal) folders, in that
			// order, and the drives follow.
			Assert.Equal(Path.GetFileName(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)), listView.Items[0].Text);
			Assert.Equal(Path.GetFileName(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), listView.Items[1].Text);
			Assert.Contains("/", Ui.Names(listView));

			// From the root drive down to the folder, one double-click a level.
			Ui.Open(listView, "/");
			// Splitting on '/' drops the empty entry before the leading slash, so each name is one
			// level below the previous one. This assumes a Unix-style temp path.
			foreach (string name in folder.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				Ui.Open(listView, name);
			Assert.Equal(folder, pathBox.Text);
			// ".." comes first and folders come before files.
			Assert.Equal(new[] { "..", "sub", "file.txt" }, Ui.Names(listView));
			// The type column is the upper-cased extension plus " File", so file.txt shows "TXT
			// File".
			Assert.Equal("TXT File", listView.Items[2].SubItems[2].Text);

			Ui.Open(listView, "sub");
			// An empty folder shows only the way back up.
			Assert.Equal(new[] { ".." }, Ui.Names(listView));
			Ui.Open(listView, "..");
			Assert.Equal(folder, pathBox.Text);
			Directory.Delete(folder, true);
		}

		[Fact]
		public void CreateDirectoryCreatesTheNamedFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "pc-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			using (CreateDirectoryForm form = new CreateDirectoryForm(folder))
			{
				form.Shown += (sender, e) =>
				{
					// The Shown handler runs once the dialog is modal, so ShowDialog returns
					// without anyone clicking.
					form.Controls.Find("nameTextBox", true)[0].Text = "New data";
					(form.Controls.Find("okButton", true)[0] as Button).PerformClick();
				};
				Assert.Equal(DialogResult.OK, form.ShowDialog());
				Assert.Equal(Path.Combine(folder, "New data"), form.FullPath);
				Assert.True(Directory.Exists(form.FullPath));
			}
			Directory.Delete(folder, true);
		}

		[Fact]
		public void TheWindowListsThePortsThereAndRemembersPortAndSpeed()
		{
			string folder = Path.Combine(Path.GetTempPath(), "pc-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// With the working folder set to this one, the port list is expected to hold exactly
			// these two names.
			File.WriteAllText(Path.Combine(folder, "COM3"), "");
			File.WriteAllText(Path.Combine(folder, "COM12"), "");
			string workingFolder = Environment.CurrentDirectory;
			// Settings persist beyond the test, so the current values are kept here and put back
			// in finally.
			Settings settings = new Settings();
			string lastCom = settings.LastCOM;
			int lastBaudRate = settings.LastBaudRate;
			try
			{
				Environment.CurrentDirectory = folder;
				settings.SaveLastCOM("COM12");
				settings.SaveLastBaudRate(19200);
				using (MainForm form = new MainForm())
				{
					form.Show();
					ComboBox ports = Ui.Field<ComboBox>(form, "portComboBox");
					ComboBox speeds = Ui.Field<ComboBox>(form, "baudRateComboBox");
					// Ordinal order: "COM12" comes before "COM3" because '1' sorts below '3'.
					Assert.Equal(new[] { "COM12", "COM3" }, ports.Items.Cast<string>().ToArray());
					Assert.Equal("COM12", ports.SelectedItem);
					Assert.Equal("19200", speeds.SelectedItem);
					Assert.Equal(12, speeds.Items.Count);
					Assert.True(Ui.Field<Button>(form, "connectButton").Enabled);
					form.Close();
				}
			}
			finally
			{
				Environment.CurrentDirectory = workingFolder;
				settings.SaveLastCOM(lastCom);
				settings.SaveLastBaudRate(lastBaudRate);
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void PortSettingsAreEditedAsTextInAPropertyGridAndAppliedToAPort()
		{
			SerialPort source = new SerialPort("COM3", 9600, Parity.None, 8, StopBits.One);
			using (Form form = new Form())
			using (PropertyGrid grid = new PropertyGrid() { Parent = form })
			{
				ComPortSettings settings = new ComPortSettings(source);
				grid.SelectedObject = settings;
				form.Show();
				// Climb from the selected item to the root, then gather the properties of every
				// category by their labels.
				GridItem root = grid.SelectedGridItem;
				while (root.Parent != null)
					root = root.Parent;
				Dictionary<string, GridItem> items = root.GridItems.Cast<GridItem>()
					.SelectMany(category => category.GridItems.Cast<GridItem>()).ToDictionary(item => item.Label);
				Assert.Equal("COM3", items["Port"].Value);
				Assert.Equal(9600, items["Speed"].Value);
				string[,] texts = { { "Port", "COM7" }, { "Speed", "115200" }, { "Parity", "Even" }, { "Data bits", "7" }, { "Stop bits", "Two" } };
				for (int row = 0; row < texts.GetLength(0); row++)
				{
					GridItem item = items[texts[row, 0]];
					ITypeDescriptorContext context = (ITypeDescriptorContext)item;
					// Each text goes through the property's own converter, with the grid item as
					// context, the same way text typed into the grid would.
					item.PropertyDescriptor.SetValue(settings, item.PropertyDescriptor.Converter.ConvertFrom(context, null, texts[row, 1]));
				}

				SerialPort target = new SerialPort();
				settings.ApplyTo(target);
				Assert.Equal("COM7", target.PortName);
				Assert.Equal(115200, target.BaudRate);
				Assert.Equal(Parity.Even, target.Parity);
				Assert.Equal(7, target.DataBits);
				Assert.Equal(StopBits.Two, target.StopBits);

				// Text off a property's list is refused.
				Assert.ThrowsAny<Exception>(() => items["Parity"].PropertyDescriptor.Converter.ConvertFrom((ITypeDescriptorContext)items["Parity"], null, "even"));
				// "fast" is not a number, so the speed converter refuses it too.
				Assert.ThrowsAny<Exception>(() => items["Speed"].PropertyDescriptor.Converter.ConvertFrom((ITypeDescriptorContext)items["Speed"], null, "fast"));
			}
		}

		[Fact]
		public void TheLogFileStampsEveryLineAndRollsOverPast200Kilobytes()
		{
			// The folder does not exist yet, so writing the log has to create it.
			string file = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N"), "day.log");
			LogFile log = LogFile.FromPath(file);
			// The CR LF inside the argument yields two log lines, each with its own time stamp.
			log.WriteLine("Start: {0}", "File Manager\r\nsecond line");
			string[] lines = File.ReadAllLines(file);
			Assert.Equal(2, lines.Length);
			Assert.Matches(@"^\d\d:\d\d:\d\d: Start: File Manager$", lines[0]);
			Assert.Matches(@"^\d\d:\d\d:\d\d: second line$", lines[1]);

			// A day's log is kept up to 200 KB; a bigger one is moved to .bak when it is opened.
			File.WriteAllBytes(file, new byte[200 * 1024]);
			// Exactly 200 * 1024 = 204800 bytes stays in place; only a file of 204801 bytes or
			// more is moved to .bak.
			LogFile.FromPath(file);
			Assert.Equal(200 * 1024, new FileInfo(file).Length);
			File.WriteAllBytes(file, new byte[200 * 1024 + 1]);
			LogFile.FromPath(file);
			Assert.Equal(0, new FileInfo(file).Length);
			Assert.Equal(200 * 1024 + 1, new FileInfo(file + ".bak").Length);
			Directory.Delete(Path.GetDirectoryName(file), true);
		}
	}
}
