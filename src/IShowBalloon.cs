/*
 * Declares the balloon overloads NotifyIcon implements: message, optional title, optional severity
 * icon.
 */
namespace NorroRel.Windows.Forms
{
    internal interface IShowBalloon
    {
        void ShowBalloon(string message);
        void ShowBalloon(string message, string title);
        void ShowBalloon(string message, string title, BalloonIcon balloonIcon);
    }
}
