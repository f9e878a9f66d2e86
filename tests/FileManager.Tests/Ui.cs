using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FileManager.Tests
{
	/// <summary>
	/// Test helper: reads and drives the program's lists and controls as a user would.
	/// </summary>
	static class Ui
	{
		public static string[] Names(ListView listView)
		{
			return listView.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
		}

		/// <summary>
		/// Double-clicks the named row; the list is emptied first, so a reply that fills it later
		/// can be waited for.
		/// </summary>
		public static void Open(ListView listView, string name)
		{
			ListViewItem row = listView.Items.Cast<ListViewItem>().First(item => item.Text == name);
			listView.Items.Clear();
			(row.Tag as BrowserItem).ItemDoubleClick();
		}

		/// <summary>
		/// A private field of the form, such as one of its controls.
		/// </summary>
		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}
	}
}
