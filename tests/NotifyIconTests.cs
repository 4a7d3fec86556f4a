/*
 * Checks which tray lines a NotifyIcon prints to stderr as its icon, tooltip, visibility, balloon
 * and disposal change. Each test asserts the exact sequence, so an extra or reordered call fails
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Xunit;

namespace NorroRel.Windows.Forms.Tests
{
	public class NotifyIconTests
	{
		[Fact]
		public void IconIsAddedChangedHiddenShownAndRemovedWithItsContainer()
		{
			Container container = new Container();
			NotifyIcon notifyIcon = new NotifyIcon(container);
			// Visible cannot be set true while no icon is set; the tip set next reaches the shell
			// only in the add that assigning the icon causes.
			Assert.Throws<InvalidOperationException>(() => notifyIcon.Visible = true);
			notifyIcon.Text = "first tip";

			string[] lines = Tray.Capture(() =>
			{
				notifyIcon.Icon = SystemIcons.Application;
				notifyIcon.Text = "second tip";
				notifyIcon.Visible = false;
				notifyIcon.Visible = true;
				// Disposing the container deletes the visible icon and then posts one message, the
				// last captured line.
				container.Dispose();
			});

			Assert.Equal(new[]
			{
				"tray: add/0 icon tip \"first tip\"",
				"tray: modify/0 icon tip \"second tip\"",
				"tray: delete/0",
				"tray: add/0 icon tip \"second tip\"",
				"tray: delete/0",
				"post message 0x10"
			}, lines);
		}

		[Fact]
		public void NullIconShowsTheDefaultIcon()
		{
			using (NotifyIcon notifyIcon = new NotifyIcon())
			{
				string[] lines = Tray.Capture(() => notifyIcon.Icon = null);

				// The null is replaced by a 16x16 default image, and the icon is still added.
				Assert.Equal(new Size(16, 16), notifyIcon.Icon.Size);
				Assert.Equal(new[] { "tray: add/0 icon tip \"\"" }, lines);
			}
		}

		[Fact]
		public void DisposeRemovesOnlyAnIconThatIsShown()
		{
			NotifyIcon never = new NotifyIcon();
			NotifyIcon hidden = new NotifyIcon();
			hidden.Icon = SystemIcons.Application;
			hidden.Visible = false;

			string[] lines = Tray.Capture(() =>
			{
				never.Dispose();
				hidden.Dispose();
				// Neither icon was ever in the tray, so no delete appears, and three disposals
				// give only two posted messages.
				hidden.Dispose();
			});

			Assert.Equal(new[] { "post message 0x10", "post message 0x10" }, lines);
		}

		[Fact]
		public void BalloonGoesOutAloneAndTheNextUpdateRestoresTheIcon()
		{
			using (NotifyIcon notifyIcon = new NotifyIcon())
			{
				notifyIcon.Icon = SystemIcons.Application;

				string[] lines = Tray.Capture(() =>
				{
					notifyIcon.ShowBalloon("Saved", "Backup", BalloonIcon.Exclamation);
					notifyIcon.Text = "after";
				});

				// The balloon is sent as its own call, with Exclamation as icon 2, and the next
				// text change sends a full modify with both icon and tip.
				Assert.Equal(new[] { "tray: balloon/0 title \"Backup\" text \"Saved\" icon 2", "tray: modify/0 icon tip \"after\"" }, lines);
			}
		}
	}
}
