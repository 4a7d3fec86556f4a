/*
 * Builds a small window with a text box and a button. Clicking the button shows the typed text as
 * a tray balloon and copies it into the icon's tooltip, while an empty box gets a warning balloon
 * on the text box itself. The tray icon belongs to the form's container. Double-clicking it or
 * clicking its balloon restores the form to normal size and activates it, and its menu's Exit item
 * closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NorroRel.Windows.Forms.Example
{
	/// <summary>
	/// A form whose button shows the typed text as a balloon from the tray icon.
	/// </summary>
	internal class ExampleForm : Form
	{
		private readonly Container components = new Container();
		private readonly TextBox textBox = new TextBox { Location = new Point(12, 12), Width = 200 };
		private readonly Button button = new Button { Location = new Point(220, 10), Text = "Show" };
		private readonly NotifyIcon notifyIcon;

		public ExampleForm()
		{
			Text = "NorroRel.Windows.Forms example";
			ClientSize = new Size(310, 45);
			Controls.Add(textBox);
			Controls.Add(button);
			button.Click += ShowText;

			// The icon is registered with the form's container, which removes it when the form closes.
			notifyIcon = new NotifyIcon(components);
			// A null icon makes the tray fall back to a default 16x16 image, as the icon tests
			// check.
			notifyIcon.Icon = null;
			notifyIcon.Text = "NorroRel.Windows.Forms example";
			notifyIcon.ContextMenu = new ContextMenu(new[] { new MenuItem("Exit", (sender, e) => Close()) });
			notifyIcon.DoubleClick += RestoreForm;
			notifyIcon.BalloonClick += RestoreForm;
		}

		private void ShowText(object sender, EventArgs e)
		{
			// Empty text returns early, so neither the tray balloon nor the tooltip changes.
			if (textBox.Text.Length == 0)
			{
				textBox.ShowBalloon("Type something to show.", "Nothing to show", BalloonIcon.Exclamation);
				return;
			}
			notifyIcon.ShowBalloon(textBox.Text, "You typed", BalloonIcon.Information);
			// The tooltip is set after the balloon, so it keeps the last text shown.
			notifyIcon.Text = textBox.Text;
		}

		private void RestoreForm(object sender, EventArgs e)
		{
			WindowState = FormWindowState.Normal;
			Activate();
		}

		protected override void Dispose(bool disposing)
		{
			// Disposing the container also disposes the tray icon registered with it, which
			// removes it from the tray.
			if (disposing) components.Dispose();
			base.Dispose(disposing);
		}

		[STAThread]
		private static void Main()
		{
			Application.Run(new ExampleForm());
		}
	}
}
