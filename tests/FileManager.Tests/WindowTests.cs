/*
 * Tests MainForm through its buttons and menus, reaching private fields and the LocalBrowser
 * property by reflection. A modal dialog blocks the thread that clicked, so the Answer helper runs
 * a Windows Forms timer; its ticks run inside the dialog's message loop, click a button and note
 * the form's caption. Each test then checks which dialogs appeared and what changed on disk, and
 * closes the form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FileManager.Tests
{
	/// <summary>
	/// The main window's own jobs, through its buttons and menus; the dialogs they open are
	/// answered by a timer that clicks a button of the modal form and notes its caption.
	/// </summary>
	public class WindowTests
	{
		/// <summary>
		/// While it lives, clicks the first button there is of the given texts in each modal form
		/// that opens, and notes the captions of those forms.
		/// </summary>
		private sealed class Answer : IDisposable
		{
			/// <summary>
			/// A Windows Forms timer ticks on the UI thread, also inside a modal dialog's loop, so
			/// it can click while ShowDialog blocks the test.
			/// </summary>
			private readonly Timer timer = new Timer() { Interval = 100 };

			public Answer(params string[] buttonTexts)
			{
				Captions = new List<string>();
				timer.Tick += (sender, e) =>
				{
					// ToList copies the open forms first, since a click may close a form and
					// change Application.OpenForms during the loop.
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList())
					{
						// A control named okButton is taken first; otherwise the texts are tried
						// in the given order, with ampersands stripped so mnemonics still match.
						Button button = form.Controls.Find("okButton", true).OfType<Button>().FirstOrDefault()
							?? buttonTexts.Select(text => Descendants(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text))
								.FirstOrDefault(b => b != null);
						if (button != null)
						{
							// The caption is noted before the click; a form with no matching
							// button is left open.
							Captions.Add(form.Text);
							button.PerformClick();
						}
					}
				};
				timer.Start();
			}

			public List<string> Captions { get; private set; }

			public void Dispose()
			{
				// Stops the clicking; dialogs opened after this are not answered.
				timer.Dispose();
			}
		}

		/// <summary>
		/// A depth-first walk, because Controls holds only direct children.
		/// </summary>
		private static IEnumerable<Control> Descendants(Control control)
		{
			foreach (Control child in control.Controls)
			{
				yield return child;
				foreach (Control grandChild in Descendants(child))
					yield return grandChild;
			}
		}

		[Fact]
		public void DeleteAsksBeforeDeletingAPcFileAndAsksForASelectionFirst()
		{
			string folder = Path.Combine(Path.GetTempPath(), "pc-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "old.txt"), "old");
			using (MainForm form = new MainForm())
			{
				form.Show();
				ListView computerList = Ui.Field<ListView>(form, "computerListView");
				Button deleteButton = Ui.Field<Button>(form, "deleteButton");
				// "Yes" answers the delete confirmation and "OK" the message box.
				Answer answer = new Answer("Yes", "OK");

				// With nothing selected, the message asks for a file and nothing is deleted.
				deleteButton.PerformClick();
				// A single caption: only the message asking for a selection appeared.
				Assert.Single(answer.Captions);
				Assert.True(File.Exists(Path.Combine(folder, "old.txt")));

				// The browser is pointed at the temp folder and refreshed, so old.txt shows in the
				// list and can be selected.
				ComputerBrowser browser = (ComputerBrowser)form.GetType().GetProperty("LocalBrowser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				browser.BrowserPath = folder;
				browser.Refresh();
				computerList.Items.Cast<ListViewItem>().First(item => item.Text == "old.txt").Selected = true;
				deleteButton.PerformClick();
				// Two dialogs in all, the confirmation last; after the delete only the up row
				// remains.
				Assert.Equal("Delete PC file", answer.Captions.Last());
				Assert.Equal(2, answer.Captions.Count);
				Assert.False(File.Exists(Path.Combine(folder, "old.txt")));
				Assert.Equal(new[] { ".." }, Ui.Names(computerList));
				// Disposed before Close, so the timer clicks nothing while the form closes.
				answer.Dispose();
				form.Close();
			}
			Directory.Delete(folder, true);
		}

		[Fact]
		public void ARightClickInAPcFolderOffersCreateFolderAndLeavesItsFoldersAsTheyWere()
		{
			string folder = Path.Combine(Path.GetTempPath(), "pc-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "New directory"));
			using (MainForm form = new MainForm())
			{
				form.Show();
				ListView computerList = Ui.Field<ListView>(form, "computerListView");
				ComputerBrowser browser = (ComputerBrowser)form.GetType().GetProperty("LocalBrowser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				browser.BrowserPath = folder;
				browser.Refresh();

				// Below the rows, where only Create folder can be offered.
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(computerList, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 100, computerList.Height - 30, 0) });
				// The item is enabled, yet the folder list is unchanged: the right click only
				// opens the menu.
				Assert.True(Ui.Field<ToolStripMenuItem>(form, "CreateDirectoryToolStripMenuItem").Enabled);
				Assert.Equal(new[] { Path.Combine(folder, "New directory") }, Directory.GetDirectories(folder));
				// The context menu is closed before the form.
				Ui.Field<ContextMenuStrip>(form, "ComputerContextMenuStrip").Close();
				form.Close();
			}
			Directory.Delete(folder, true);
		}

		[Fact]
		public void HelpAboutOpensAndFileExitCloses()
		{
			using (MainForm form = new MainForm())
			{
				form.Show();
				// Only the start of the title is checked.
				Assert.StartsWith("File Manager 1.0.0", form.Text);
				using (Answer answer = new Answer("OK"))
				{
					Ui.Field<ToolStripMenuItem>(form, "aboutToolStripMenuItem").PerformClick();
					Assert.Equal(new[] { "About File Manager" }, answer.Captions);
				}

				Ui.Field<ToolStripMenuItem>(form, "exitToolStripMenuItem").PerformClick();
				// Exit hides the form even though the using block has not disposed it yet.
				Assert.False(form.Visible);
			}
		}
	}
}
