/*
 * Shows a profile notification in a window that inherits TaskbarNotifier's fading and placement.
 * Setting Info is the only way new content reaches its bindings.
 */
namespace WindowPlace
{
    using System.Windows;
    using WPFTaskbarNotifier;

    /// <summary>
    /// Shows the profile's Label and the Message of the Info last set.
    /// </summary>
    public partial class PlaceProfileNotifier : TaskbarNotifier
    {
        public PlaceProfileNotifier()
        {
            InitializeComponent();

            // With the window as its own DataContext, bindings that name no source resolve against
            // its properties, such as Info.
            this.DataContext = this;
        }

        #region Dependency Properties
        /// <summary>
        /// As a dependency property, a new Info value updates its bindings. The default is null.
        /// </summary>
        public static readonly DependencyProperty InfoProperty = DependencyProperty.Register("Info", typeof(PlaceProfileNotificationInfo), typeof(PlaceProfileNotifier), new UIPropertyMetadata(null));
        public PlaceProfileNotificationInfo Info
        {
            get { return (PlaceProfileNotificationInfo)GetValue(InfoProperty); }
            set { SetValue(InfoProperty, value); }
        }
        #endregion
    }
}
