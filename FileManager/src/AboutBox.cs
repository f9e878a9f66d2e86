using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace FileManager
{
	/// <summary>
	/// Shows the program's name and version, as its assembly gives them, with an OK button.
	/// </summary>
	public class AboutBox : Form
	{
		public AboutBox()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			string product = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product;
			Version version = assembly.GetName().Version;

			Label productLabel = new Label();
			productLabel.Name = "productLabel";
			productLabel.Dock = DockStyle.Fill;
			productLabel.TextAlign = ContentAlignment.MiddleCenter;
			productLabel.Text = product + Environment.NewLine +
				string.Format(Properties.Resources.Version, string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build));

			Button okButton = new Button();
			okButton.Name = "okButton";
			okButton.Dock = DockStyle.Bottom;
			okButton.Text = Properties.Resources.OK;
			okButton.DialogResult = DialogResult.OK;

			this.Controls.Add(productLabel);
			this.Controls.Add(okButton);
			this.AcceptButton = okButton;
			this.Text = string.Format(Properties.Resources.AboutTitle, product);
			this.ClientSize = new Size(300, 120);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
		}
	}
}
