// A stand-in for the TaskbarNotifier of the WPFTaskbarNotifier library, which no package registry
// serves. It has only the members that WindowPlace calls.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace WPFTaskbarNotifier
{
    /// <summary>
    /// A borderless, topmost window that Notify fades in at the bottom right of the work area,
    /// keeps there for StayOpenMilliseconds and fades out again. It is fully transparent, and so
    /// neither seen nor clicked, until Notify is called, so Show may be called once beforehand.
    /// </summary>
    public class TaskbarNotifier : Window
    {
        public TaskbarNotifier()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;
            ShowInTaskbar = false;
            ShowActivated = false;
            Opacity = 0;
        }

        public int OpeningMilliseconds { get; set; }

        public int StayOpenMilliseconds { get; set; }

        public int HidingMilliseconds { get; set; }

        /// <summary>
        /// Brings the window up from its present opacity, so a Notify while it shows starts the
        /// stay again.
        /// </summary>
        public void Notify()
        {
            Rect workArea = SystemParameters.WorkArea;
            Left = workArea.Right - ActualWidth;
            Top = workArea.Bottom - ActualHeight;

            TimeSpan opened = TimeSpan.FromMilliseconds(OpeningMilliseconds * (1 - Opacity));
            TimeSpan stayed = opened + TimeSpan.FromMilliseconds(StayOpenMilliseconds);

            var animation = new DoubleAnimationUsingKeyFrames();
            animation.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromTimeSpan(opened)));
            animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(1, KeyTime.FromTimeSpan(stayed)));
            animation.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(stayed + TimeSpan.FromMilliseconds(HidingMilliseconds))));
            BeginAnimation(OpacityProperty, animation);
        }
    }
}
