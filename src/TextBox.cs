using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorroRel.Windows.Forms
{
	/// <summary>
	/// An enhanced TextBox control that allows custom balloon tips.
	/// </summary>
	public class TextBox : System.Windows.Forms.TextBox, IShowBalloon
	{
        private const int ECM_FIRST = 0x1500;
        private const int EM_SHOWBALLOONTIP = ECM_FIRST + 3;
		
		/// <summary>
		/// User32.dll SendMessage method.
		/// </summary>
		/// <param name="hWnd">Window handle.</param>
		/// <param name="msg">Message to send to the window.</param>
		/// <param name="wParam">Message's in-parameter.</param>
		/// <param name="tip">Message's out-parameter.</param>
		/// <returns></returns>
		[DllImport("user32.dll", SetLastError=true)]
		private static extern bool SendMessage(HandleRef hWnd, uint msg, IntPtr wParam, ref EDITBALLOONTIP tip);
		
		private struct EDITBALLOONTIP
		{
			public int Size;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Title;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Message;
			public int Icon;
		}
		
		#region Base control implementation
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region Constructors
        /// <summary>
        /// Initializes a new instance of the TextBox class.
        /// </summary>
		public TextBox() : base()
		{
		}

        /// <summary>
        /// Initializes a new instance of the TextBox class and adds it to the specified container.
        /// </summary>
        /// <param name="container"></param>
        public TextBox(IContainer container) : this()
        {
            container.Add(this);
        }
		#endregion

		#region Public ShowBalloon methods
        /// <summary>
		/// Displays the EM_SHOWBALLOONTIP Win32 API with the only required parameter, the message.
		/// </summary>
		/// <param name="message">A string containing the body of the balloon tip text.  This is the only required parameter.</param>
		public void ShowBalloon(string message)
		{
            /*
                Title   : Optional title text
	            Message : Message text to pop
	            Icon    : vlues are    0 = no icon
	            1 = info icon
	            2 = warning icon
	            3 = error icon
             */
            ShowBalloon(message, string.Empty, BalloonIcon.None);
        }

        /// <summary>
        /// Displays the EM_SHOWBALLOONTIP Win32 API with the title as the second parameter.
        /// </summary>
        /// <param name="message">A string containing the body of the balloon tip text.  This is the only required parameter.</param>
        /// <param name="title">A string containing the title of the balloon tip.</param>
        public void ShowBalloon(string message, string title)
        {
			ShowBalloon(message, title, BalloonIcon.None);
        }

        /// <summary>
        /// Displays the EM_SHOWBALLOONTIP Win32 API with a specified title and icon.
        /// </summary>
        /// <param name="message">A string containing the body of the balloon tip text.  This is the only required parameter.</param>
        /// <param name="title">A string containing the title of the balloon tip.</param>
        /// <param name="balloonIcon">The icon to use.  If you use a string object, and don't want an icon, use None.</param>
        public void ShowBalloon(string message, string title, BalloonIcon balloonIcon)
        {
			if(Environment.OSVersion.Version.Major > 5 || (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1))
			{
				EDITBALLOONTIP tip;
				tip.Size = Marshal.SizeOf(typeof(EDITBALLOONTIP));
				tip.Message = message;
				tip.Title = title;
				tip.Icon = (int) balloonIcon;

				bool isSuccessAttempt = SendMessage(new HandleRef(this,this.Handle), EM_SHOWBALLOONTIP, IntPtr.Zero, ref tip);

				//debugging
				if(!isSuccessAttempt)
				{
					int errorCode = Marshal.GetLastWin32Error();
					Trace.WriteLine(string.Format("ShowBalloon Error Code: {0}", errorCode));
				}
			}

        }
        #endregion
	}
}
