using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FileManager
{
	/// <summary>
	/// Asks for a folder name and creates that folder under the base path when OK is pressed. A
	/// name that cannot be created is reported and the dialog stays open.
	/// </summary>
	public class CreateDirectoryForm : Form
	{
		private TextBox nameTextBox;

		public CreateDirectoryForm(string basePath)
		{
			this.BasePath = basePath;

			Label nameLabel = new Label();
			nameLabel.Dock = DockStyle.Top;
			nameLabel.Text = Properties.Resources.FolderName;

			nameTextBox = new TextBox();
			nameTextBox.Name = "nameTextBox";
			nameTextBox.Dock = DockStyle.Top;

			Button okButton = new Button();
			okButton.Name = "okButton";
			okButton.Text = Properties.Resources.OK;
			okButton.Click += new EventHandler(this.okButton_Click);

			Button cancelButton = new Button();
			cancelButton.Text = Properties.Resources.Cancel;
			cancelButton.DialogResult = DialogResult.Cancel;

			FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
			buttonPanel.Dock = DockStyle.Bottom;
			buttonPanel.FlowDirection = FlowDirection.RightToLeft;
			buttonPanel.Height = 32;
			buttonPanel.Controls.Add(cancelButton);
			buttonPanel.Controls.Add(okButton);

			// Docked controls are laid out from the last added, so the label stays above the box.
			this.Controls.Add(nameTextBox);
			this.Controls.Add(nameLabel);
			this.Controls.Add(buttonPanel);
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.Text = Properties.Resources.CreateDirectoryTitle;
			this.ClientSize = new Size(320, 90);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// The folder the new folder is created in.
		/// </summary>
		public string BasePath { get; private set; }

		/// <summary>
		/// The full path of the created folder, set when the dialog closes with OK.
		/// </summary>
		public string FullPath { get; private set; }

		private void okButton_Click(object sender, EventArgs e)
		{
			string name = nameTextBox.Text.Trim();
			try
			{
				string fullPath = Path.Combine(BasePath, name);
				if (name.Length == 0 || Directory.Exists(fullPath) || File.Exists(fullPath))
					throw new IOException(fullPath);

				Directory.CreateDirectory(fullPath);
				this.FullPath = fullPath;
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception)
			{
				MessageBox.Show(this, string.Format(Properties.Resources.CreateDirectoryError, name), this.Text,
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
				nameTextBox.Focus();
			}
		}
	}
}
