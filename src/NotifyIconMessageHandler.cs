using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;

namespace NorroRel.Windows.Forms
{
	/// <summary>
	/// Encapsulates a static reference to a NotifyIconMessageHandler instance.
	/// </summary>
	internal class NotifyIconMessageHandler : Form, IDisposable
	{
		#region Win32 API Constants
		//There is no constant for this message on the Win32 API.
		private static uint WM_TASKBARCREATED = Win32.RegisterWindowMessage("TaskbarCreated");
		#endregion
		#region Constructor
		/// <summary>
		/// Creates a new instance of the NotifyIconMessageHandler class.
		/// </summary>
		/// <param name="notifyIcon"></param>
		/// <remarks>
		/// The NotifyIconMessageHandler class is used internally by the NotifyIcon class to handle 
		/// window messages sent by the underlying WinAPI. This pattern was used to avoid exposing 
		/// this type of functionality publically.
		/// </remarks>
		internal NotifyIconMessageHandler(NotifyIcon notifyIcon)
		{
			if(WM_TASKBARCREATED == 0)
			{
				WM_TASKBARCREATED = Win32.RegisterWindowMessage("TaskbarCreated");
			}
			 
			this.StartPosition = FormStartPosition.Manual;
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Size = new Size(25,25);
			this.ShowInTaskbar = false;

			this.Location = new Point(5000,5000);
			this.Visible = true;

			this.notifyIcon = notifyIcon;

			Show();
		}
		#endregion
		#region IDisposable Members
		/// <summary>
		/// Performs necessary cleaning on all the resources used.
		/// </summary>
		public new void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Overridden.  Performs to perform the actual cleanup of resources.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			//Check to see if Dispose has already been called.
			if(!this.IsDisposed)
			{
				//If disposing equals true, dispose all managed resources.
				if(disposing)
				{
					//Post a Close message to the notification's hWnd to exit the message loop.
					Win32.PostMessage(this.Handle, (int) Win32.WM.CLOSE, IntPtr.Zero, IntPtr.Zero);
					DestroyHandle();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Destructor
		/// <summary>
		/// Destructor for the NotifyIconMessageHandler Class.
		/// </summary>
		~NotifyIconMessageHandler()
		{
			Dispose(false);
		}
		#endregion
		#region WndProc
		protected override void WndProc(ref Message m)
		{
			#region NIN_SELECT
			/* We don't want to handle NIN_SELECT, as it gets sent along with 
			 * WM_LBUTTONDOWN, and generates an extra click event when a user 
			 * doesnt' even click the NotifyIcon 
			 */
			const int NIN_SELECT = 1027;
			#endregion

			// Check to see if we're receiving a NOTIFYICON event.
			if (m.Msg == Win32.WM.NOTIFYICONCALLBACK) 
			{ 
				// Check the LParam to see which button was pressed.
				switch((int) m.LParam) 
				{ 
						case NIN_SELECT: 						break; 
						case (int) Win32.WM.LBUTTONUP: 
								notifyIcon.OnMouseUp(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Left,
									0,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								notifyIcon.OnClick(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Left,
									0,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								break; 

						case (int) Win32.WM.MBUTTONUP:
								notifyIcon.OnMouseUp(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Middle,
									0,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								notifyIcon.OnClick(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Middle,
									0,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								break; 

						case (int) Win32.WM.RBUTTONUP: 
								notifyIcon.OnMouseUp(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Right,
									0,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								notifyIcon.OnClick(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Right,
									0,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								break; 

						case (int) Win32.WM.LBUTTONDOWN: 
								notifyIcon.OnMouseDown(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Left,
									0,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								break; 

						case (int) Win32.WM.MBUTTONDOWN:
								notifyIcon.OnMouseDown(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Middle,
									0,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								break; 

						case (int) Win32.WM.RBUTTONDOWN: 
								notifyIcon.OnMouseDown(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Right,
									0,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								break; 

						case (int) Win32.WM.LBUTTONDBLCLK: 
								notifyIcon.OnDoubleClick(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Left,
									2,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								break;

						case (int) Win32.WM.MBUTTONDBLCLK:
								notifyIcon.OnDoubleClick(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Middle,
									2,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								break;

						case (int) Win32.WM.RBUTTONDBLCLK: 
								notifyIcon.OnDoubleClick(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Right,
									2,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								break;

						case (int) Win32.WM.MOUSEMOVE: 
								notifyIcon.OnMouseMove(new MouseEventArgs(
									System.Windows.Forms.MouseButtons.Left,
									2,
									Control.MousePosition.X,
									Control.MousePosition.Y,
									0));
								break;

						case Win32.NIN.BALLOONSHOW: 
								notifyIcon.OnBalloonShow(new EventArgs());
								break;

						case Win32.NIN.BALLOONTIMEOUT: 
								notifyIcon.OnBalloonTimeout(new EventArgs());
								break;

						case Win32.NIN.BALLOONUSERCLICK: 
								notifyIcon.OnBalloonClick(new EventArgs());
								break;
				}
			}
			else
			{
				if(m.Msg == unchecked((int) WM_TASKBARCREATED))
				{
					this.notifyIcon.TaskbarCreated = false;
					this.notifyIcon.UpdateIcon();
				}
				base.WndProc(ref m);
			}
		}
		#endregion
		#region Private Members
		NotifyIcon notifyIcon;
		#endregion
	}
}
