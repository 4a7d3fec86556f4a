/*
 * Wraps a shell notification-area icon as a Windows Forms component. The constructor builds a
 * NotifyIconMessageHandler with a reference to this component, and its window handle is the target
 * for the icon's callbacks. The internal On* methods raise the public events, and a right
 * mouse-down also opens the context menu. Every shell call reuses one NOTIFYICONDATA struct whose
 * Flags select which fields apply, so UpdateIcon and ShowBalloon each set Flags before calling. At
 * runtime, setting Icon adds the icon and Dispose removes it.
 */
namespace NorroRel.Windows.Forms
{
    using System;

    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Drawing.Imaging;
    using System.Resources;
    using System.Reflection;

    public class NotifyIcon : Component, IShowBalloon
    {
        private NotifyIconMessageHandler window;
        /// <summary>
        /// Shared by every Shell_NotifyIcon call. Its Flags field is overwritten per call, so each
        /// caller must set Flags first.
        /// </summary>
        private Win32.NOTIFYICONDATA notifyIconData;

        /// <summary>
        /// Backing delegates for the custom event accessors. They stay null until a handler is
        /// added, hence the null checks in the On* methods.
        /// </summary>
        private EventHandler DoubleClickEvent;
        private EventHandler ClickEvent;
        private EventHandler MouseUpEvent;
        private EventHandler MouseDownEvent;
        private EventHandler MouseMoveEvent;
        private EventHandler BalloonClickEvent;
        private EventHandler BalloonShowEvent;
        private EventHandler BalloonTimeoutEvent;

        /// <summary>
        /// Starts true, so at runtime the first UpdateIcon, triggered by setting Icon, adds the
        /// icon straight away.
        /// </summary>
        private bool iconVisible = true;

        private ContextMenu contextMenu;
        private Icon trayIcon;
        /// <summary>
        /// True from the NIM.ADD call until the NIM.DELETE call; UpdateIcon uses it to choose
        /// between ADD and MODIFY.
        /// </summary>
        private bool taskbarCreated;

        [Browsable(true), Description("Occurs when the control is double-clicked")]
        public event EventHandler DoubleClick
        {
            add { DoubleClickEvent += value; }
            remove { DoubleClickEvent -= value; }
        }

        [Browsable(true), Description("Occurs when the control is clicked")]
        public event EventHandler Click
        {
            add { ClickEvent += value; }
            remove { ClickEvent -= value; }
        }

        [Browsable(true), Description("Occurs when the control is clicked and the button moves up")]
        public event EventHandler MouseUp
        {
            add { MouseUpEvent += value; }
            remove { MouseUpEvent -= value; }
        }

        [Browsable(true), Description("Occurs when the control is clicked and the button first moves down")]
        public event EventHandler MouseDown
        {
            add { MouseDownEvent += value; }
            remove { MouseDownEvent -= value; }
        }

        [Browsable(true), Description("Occurs when the mouse moves over the control")]
        public event EventHandler MouseMove
        {
            add { MouseMoveEvent += value; }
            remove { MouseMoveEvent -= value; }
        }

        [Browsable(true), Description("Occurs when the balloon is clicked")]
        public event EventHandler BalloonClick
        {
            add { BalloonClickEvent += value; }
            remove { BalloonClickEvent -= value; }
        }

        [Browsable(true), Description("Occurs when the balloon is shown")]
        public event EventHandler BalloonShown
        {
            add { BalloonShowEvent += value; }
            remove { BalloonShowEvent -= value; }
        }

        [Browsable(true), Description("Occurs when the balloon is hidden after a timeout")]
        public event EventHandler BalloonTimeout
        {
            add { BalloonTimeoutEvent += value; }
            remove { BalloonTimeoutEvent -= value; }
        }

        [Browsable(true), Description("The popup-menu to show when the user right-clicks the icon")]
        public ContextMenu ContextMenu
        {
            get
            {
                return this.contextMenu;
            }
            set
            {
                this.contextMenu = value;
                // The message handler keeps its own reference for showing the menu; in design mode
                // only the field is stored.
                if (DesignMode == false) window.ContextMenu = this.contextMenu;
            }
        }

        [Browsable(true), Description("The icon to display in the system tray")]
        public Icon Icon
        {
            get { return trayIcon; }
            set
            {
                // A null value falls back to the defaultIcon object in the assembly's embedded
                // resources.
                if (value == null)
                {
                    ResourceManager rm =
                        new ResourceManager("NorroRel.Windows.Forms.Resources", Assembly.GetExecutingAssembly());
                    trayIcon = (Icon)rm.GetObject("defaultIcon");
                }
                else trayIcon = value;
                // Stores the Icon's handle rather than the Icon, so the Icon object must not be
                // disposed while the tray shows it.
                this.notifyIconData.Icon = this.trayIcon.Handle;
                if (DesignMode == false) UpdateIcon();
            }
        }

        [Browsable(true), Description("The text that will be displayed when the mouse hovers over the icon")]
        public string Text
        {
            get { return this.notifyIconData.Tip; }
            set
            {
                this.notifyIconData.Tip = value;
                // Pushes the tip only once the icon is in the tray; otherwise the text goes out
                // with the next ADD. This also keeps a Text set before Icon from hitting
                // UpdateIcon's exception.
                if (DesignMode == false && taskbarCreated) UpdateIcon();
            }
        }

        [Browsable(false)]
        internal bool TaskbarCreated
        {
            get
            {
                return taskbarCreated;
            }
            set
            {
                this.taskbarCreated = value;
            }
        }

        [Browsable(true), Description("Determines whether the control is visible or hidden"), DefaultValue(true)]
        public bool Visible
        {
            set
            {
                this.iconVisible = value;
                // At runtime Icon must be set before this, because UpdateIcon throws while
                // trayIcon is null.
                if (DesignMode == false) UpdateIcon();
            }
            get { return iconVisible; }
        }

        public NotifyIcon()
        {
            // setup message handler to receive tray-related messages
            this.window = new NotifyIconMessageHandler(this);

            // initialize NOTIFYICONDATA struce used for Win32 calls
            this.notifyIconData = new Win32.NOTIFYICONDATA();
            // Tells the shell which struct layout is being passed.
            this.notifyIconData.Size = Marshal.SizeOf(this.notifyIconData);
            // Shell callbacks are sent to the message handler's window; together with ID 0, this
            // handle identifies the icon in every later call.
            this.notifyIconData.Handle = this.window.Handle;
            this.notifyIconData.ID = 0;
            // Message number the shell sends to the handler window for mouse and balloon activity
            // on the icon.
            this.notifyIconData.CallbackMessage = (int) Win32.WM.NOTIFYICONCALLBACK;
            this.notifyIconData.Version = 5;
        }

        public NotifyIcon(IContainer container)
            : this()
        {
            // Registering with the container means disposing the container runs Dispose, which
            // removes the icon.
            container.Add(this);
        }


        internal void OnDoubleClick(EventArgs e)
        {
            if (DoubleClickEvent != null) DoubleClickEvent(this, e);
        }

        internal void OnClick(EventArgs e)
        {
            if (ClickEvent != null) ClickEvent(this, e);
        }

        internal void OnMouseUp(EventArgs e)
        {
            if (MouseUpEvent != null) MouseUpEvent(this, e);
        }

        internal void OnMouseDown(EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            // Only a right-button MouseEventArgs opens the menu; any args still reach the
            // MouseDown event below.
            if (me != null && me.Button == MouseButtons.Right && contextMenu != null)
            {
                // The event's X and Y are converted from screen coordinates to the handler
                // window's client coordinates, because ContextMenu.Show positions the menu
                // relative to that control.
                Point xy = window.PointToClient(new Point(me.X, me.Y));
                window.Activate();
                contextMenu.Show(window, xy);
            }
            if (MouseDownEvent != null) MouseDownEvent(this, e);
        }

        internal void OnMouseMove(EventArgs e)
        {
            if (MouseMoveEvent != null) MouseMoveEvent(this, e);
        }

        internal void OnBalloonClick(EventArgs e)
        {
            if (BalloonClickEvent != null) BalloonClickEvent(this, e);
        }

        internal void OnBalloonShow(EventArgs e)
        {
            if (BalloonShowEvent != null) BalloonShowEvent(this, e);
        }

        internal void OnBalloonTimeout(EventArgs e)
        {
            if (BalloonTimeoutEvent != null) BalloonTimeoutEvent(this, e);
        }

        public void ShowBalloon(string message)
        {
            ShowBalloon(message, string.Empty, BalloonIcon.None);
        }

        public void ShowBalloon(string message, string title)
        {
            ShowBalloon(message, title, BalloonIcon.None);
        }

        public void ShowBalloon(string message, string title, BalloonIcon balloonIcon)
        {
            // Only the balloon fields are flagged, so the icon, tip and callback stay as they are;
            // UpdateIcon restores its own flags on its next call.
            notifyIconData.Flags = (int)Win32.NIF.INFO;
            notifyIconData.Info = message;
            notifyIconData.InfoTitle = title;
            // The BalloonIcon number goes to InfoFlags unchanged; None (0) shows no severity icon.
            notifyIconData.InfoFlags = (int)balloonIcon;
            Win32.Shell_NotifyIcon(Win32.NIM.MODIFY, ref notifyIconData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && window != null)
            {
                // Forcing visibility off makes UpdateIcon take the DELETE path if the icon was
                // added, and the trayIcon check avoids its exception. Setting window to null makes
                // a second Dispose skip this block.
                iconVisible = false;
                if (trayIcon != null) UpdateIcon();
                trayIcon = null;
                window.Dispose();
                window = null;
            }
            base.Dispose(disposing);
        }

        internal void UpdateIcon()
        {
            if (trayIcon == null)
                throw new InvalidOperationException("You must create a Tray Icon before trying to update it.");

            // Resets the flags, which ShowBalloon may have narrowed to INFO only.
            notifyIconData.Flags = (int)(Win32.NIF.ICON | Win32.NIF.MESSAGE | Win32.NIF.TIP);

            // Example: the first show sends ADD and sets taskbarCreated; Visible = false sends
            // DELETE and clears it, so showing again re-adds the icon rather than modifying it.
            if (Visible)
            {
                if (taskbarCreated)
                {
                    // modify the icon normally
                    Win32.Shell_NotifyIcon(Win32.NIM.MODIFY, ref notifyIconData);
                }
                else
                {
                    // icon is not in the taskbar yet, so it must be added
                    taskbarCreated = true;
                    Win32.Shell_NotifyIcon(Win32.NIM.ADD, ref notifyIconData);
                }
            }
            else if (taskbarCreated)
            {
                taskbarCreated = false;
                Win32.Shell_NotifyIcon(Win32.NIM.DELETE, ref notifyIconData);
            }
        }
    }

    /// <summary>
    /// ShowBalloon casts these values directly into NOTIFYICONDATA.InfoFlags.
    /// </summary>
    public enum BalloonIcon
    {
        None = 0,
        Information = 1,
        Exclamation = 2,
        Critical = 3
    }
}
