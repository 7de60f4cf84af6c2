/*
 * Fills the controls from the given WindowInfo when it is built, and Ok_Click writes them back.
 * The visibility of StartupPanel, set once from IsNew, is the state the two share: it decides
 * whether the startup and placement fields are written too, so they stay as they were for a new
 * entry.
 */
namespace WindowPlace
{
    using System;
    using System.Windows;
    using WindowPlace.Common;

    /// <summary>
    /// Edits a WindowInfo's matching, and for an existing entry its startup and placement
    /// settings. The WindowInfo changes only on OK.
    /// </summary>
    public partial class WindowInfoDialog : Window
    {
        private WindowInfo WindowInfo_;

        /// <param name="IsNew">A new entry goes through WindowInfo.Copy, which carries only the
        /// matching settings, so only those are offered.</param>
        public WindowInfoDialog(WindowInfo WindowInfo, bool IsNew)
        {
            InitializeComponent();

            WindowInfo_ = WindowInfo;
            // An owned window stays above the main window.
            Owner = Application.Current.MainWindow;
            Title = IsNew ? "New WindowInfo" : "Edit WindowInfo";

            CaptionText.Text = WindowInfo.Caption;
            IsFoundText.Text = WindowInfo.IsFound ? "Found" : "Not Found";

            CaptionFilterBox.Text = WindowInfo.CaptionFilter;
            // The list holds every enum value before SelectedItem is set, so the current filter
            // type can be selected.
            CaptionFilterTypeBox.ItemsSource = Enum.GetValues(typeof(StringFilterTypeEnum));
            CaptionFilterTypeBox.SelectedItem = WindowInfo.CaptionFilterType;
            ModuleFullFilenameBox.Text = WindowInfo.ModuleFullFilename;

            AllowStartupBox.IsChecked = WindowInfo.AllowStartup;
            StartupArgumentsBox.Text = WindowInfo.StartupArguments;
            IgnorePlacementAndSizeBox.IsChecked = WindowInfo.IgnorePlacementAndSize;
            StartupPanel.Visibility = IsNew ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            WindowInfo_.CaptionFilter = CaptionFilterBox.Text;
            WindowInfo_.CaptionFilterType = (StringFilterTypeEnum)CaptionFilterTypeBox.SelectedItem;
            WindowInfo_.ModuleFullFilename = ModuleFullFilenameBox.Text;

            if (StartupPanel.Visibility == Visibility.Visible)
            {
                // IsChecked is a nullable bool, so an unset or indeterminate box counts as false.
                WindowInfo_.AllowStartup = AllowStartupBox.IsChecked == true;
                WindowInfo_.StartupArguments = StartupArgumentsBox.Text;
                WindowInfo_.IgnorePlacementAndSize = IgnorePlacementAndSizeBox.IsChecked == true;
            }

            // Setting DialogResult to true closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
