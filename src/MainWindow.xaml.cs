/*
 * Runs the main window of a tool that saves window positions in numbered place profiles and
 * restores them on demand or by global hotkey. The constructor loads a settings file, copies its
 * profiles into a bindable collection and registers one hotkey per profile. A WM_HOTKEY message
 * selects the profile at that position, and selecting a profile finds each described window and
 * places it. Command handlers add and remove profiles and window entries, keeping each profile's
 * WindowInfos list in the same order so that an index found in one profile addresses the same
 * entry in all of them. Profiles are written back to the settings object only on save, open or
 * close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using WindowPlace.Common;
using WindowPlace.Properties;
using System.Windows.Markup;

namespace WindowPlace
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Win32 values: the modifier flags passed as fsModifiers to RegisterHotKey, and the
        /// WM_HOTKEY message number that ComponentDispatcher_ThreadPreprocessMessage watches for.
        /// </summary>
        public static int
            MOD_ALT = 0x1,
            MOD_CONTROL = 0x2,
            MOD_SHIFT = 0x4,
            MOD_WIN = 0x8,
            WM_HOTKEY = 0x312;

        /// <summary>
        /// Runs before the first instance constructor, so the static command properties already
        /// hold their commands when InitializeComponent runs.
        /// </summary>
        static MainWindow()
        {
            InitCommands();
        }

        /// <summary>
        /// Shared by OnProfileChanged to report each profile change; shown in the constructor and
        /// closed in Window_Closing.
        /// </summary>
        PlaceProfileNotifier notifier = new PlaceProfileNotifier();

        public MainWindow()
        {
            InitializeComponent();

            notifier.Show();

            Application.Current.MainWindow = this;

            // Notification timings in milliseconds: 200 to open, 1000 staying open, 200 to hide.
            notifier.HidingMilliseconds = 200;
            notifier.OpeningMilliseconds = 200;
            notifier.StayOpenMilliseconds = 1000;

            // The path of the last used settings file is kept in application settings;
            // Window_Closing writes it back so the next start reopens the same file.
            SettingsFilename = (string)WindowPlace.Properties.Settings.Default["SettingsFilename"];

            Settings = WindowPlaceSettings.Load(SettingsFilename);
            // Changing the modifier settings later reformats the combination text and registers
            // all hotkeys again.
            Settings.HotKeyCombinationChanged += Settings_HotKeyCombinationChanged;

            // Joins the chosen modifiers in Shift, Control, Alt order, adding "+" only after an
            // earlier one: Control and Alt alone give "Control+Alt", all three give
            // "Shift+Control+Alt", and none gives an empty string.
            HotKeyCombinationString = string.Format("{0}{1}{2}",
                Settings.PlusShift ? "Shift" : string.Empty,
                Settings.PlusControl ? (Settings.PlusShift) ? "+Control" : "Control" : string.Empty,
                Settings.PlusAlt ? (Settings.PlusShift || Settings.PlusControl) ? "+Alt" : "Alt" : string.Empty);

            // Records the running assembly version in the settings, so it is written with the next
            // save.
            Settings.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            // The profiles are copied into an ObservableCollection for binding.
            // Settings.PlaceProfiles is not updated again until the settings are saved.
            PlaceProfiles = new System.Collections.ObjectModel.ObservableCollection<PlaceProfile>(Settings.PlaceProfiles);

            // Bindings in the XAML resolve against this window's own dependency properties.
            this.DataContext = this;

            // Fills the candidate list with the open windows that are useful and visible, sorted
            // by caption; GetWindowCaptions_Click repeats this on demand.
            WindowCaptionsList.ItemsSource = Helper.GetWindowInfos().Where(a => a.IsUseful && a.IsVisible).OrderBy(b => b.Caption);

            // Runs after PlaceProfiles is set because one hotkey is registered for each profile in
            // it.
            RegisterHotKeys();
        }

        /// <summary>
        /// Same formatting as the constructor; re-registering applies the new modifiers to every
        /// profile's key.
        /// </summary>
        private void Settings_HotKeyCombinationChanged(object sender, EventArgs e)
        {
            HotKeyCombinationString = string.Format("{0}{1}{2}",
                Settings.PlusShift ? "Shift" : string.Empty,
                Settings.PlusControl ? (Settings.PlusShift) ? "+Control" : "Control" : string.Empty,
                Settings.PlusAlt ? (Settings.PlusShift || Settings.PlusControl) ? "+Alt" : "Alt" : string.Empty);

            RegisterHotKeys();
        }

        #region hotkeys

        /// <summary>
        /// Ids of the currently registered hotkeys; static, so shared by every MainWindow instance,
        /// and emptied by UnregisterHotKeys.
        /// </summary>
        static List<int> HotKeyIds = new List<int>();
        /// <summary>
        /// The fixed seed 100 gives the same id sequence on each run; the ids only need to be
        /// remembered in HotKeyIds for unregistering.
        /// </summary>
        static Random random = new Random(100);

        /// <summary>
        /// Receives each message on the UI thread before dispatch; only WM_HOTKEY is acted on.
        /// </summary>
        void ComponentDispatcher_ThreadPreprocessMessage(ref MSG msg, ref bool handled)
        {
            if (msg.message == WM_HOTKEY)
            {
                var lParam = msg.lParam.ToInt32();

                // In WM_HOTKEY the high word of lParam carries the virtual-key code and the low
                // word the modifiers, so only the key chooses the profile.
                int key = Helper.HiWord(lParam);

                var oldPp = SelectedPlaceProfile;
                // The number from NumericKeyToInteger is 1-based, matching RegisterHotKeys, which
                // gives the first profile the key for 1; so that key selects PlaceProfiles[0].
                SelectedPlaceProfile = PlaceProfiles[Helper.NumericKeyToInteger(key) - 1];

                // Assigning the profile that is already selected raises no property change, so
                // OnProfileChanged would not run; the Refresh command places its windows again
                // instead.
                if (oldPp == SelectedPlaceProfile)
                    NavigationCommands.Refresh.Execute(SelectedPlaceProfile, this);
            }
        }

        /// <summary>
        /// Releases every id in HotKeyIds and detaches the message hook; any exception is shown in
        /// a message box rather than thrown.
        /// </summary>
        public void UnregisterHotKeys()
        {
            try
            {
                // EnsureHandle creates the handle if none exists yet, so this also works before
                // the window is shown.
                WindowInteropHelper helper = new WindowInteropHelper(this);

                foreach (int id in HotKeyIds)
                {
                    Helper.UnregisterHotKey(helper.EnsureHandle(), id);
                }

                // Cleared so the next registration starts from an empty list.
                HotKeyIds.Clear();

                // Removing the handler lets RegisterHotKeys attach it exactly once; without this,
                // each re-registration would add another copy and one key press would be handled
                // several times.
                ComponentDispatcher.ThreadPreprocessMessage -= ComponentDispatcher_ThreadPreprocessMessage;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Rebuilds all hotkeys from scratch: profile n in PlaceProfiles gets the key for n plus
        /// the configured modifiers, so keys follow positions after profiles are added or removed.
        /// </summary>
        public void RegisterHotKeys()
        {
            // Clears earlier registrations first so old ids and the old handler do not remain.
            UnregisterHotKeys();

            ComponentDispatcher.ThreadPreprocessMessage += ComponentDispatcher_ThreadPreprocessMessage;

            int dex = 1;
            foreach (var pp in PlaceProfiles)
            {
                // Example: the second profile with PlusControl and PlusAlt set gives
                // IntegerToKey(2) | Alt | Control, which RegisterHotKey splits again into modifier
                // flags and key code.
                System.Windows.Forms.Keys key = Helper.IntegerToKey(dex);

                if (Settings.PlusAlt)
                {
                    key |= System.Windows.Forms.Keys.Alt;
                }
                if (Settings.PlusControl)
                {
                    key |= System.Windows.Forms.Keys.Control;
                }
                if (Settings.PlusShift)
                {
                    key |= System.Windows.Forms.Keys.Shift;
                }

                RegisterHotKey(key);

                dex += 1;
            }
        }

        /// <summary>
        /// Converts a Windows Forms Keys value into the separate modifier mask and virtual-key code
        /// that the Win32 hotkey call takes, under a fresh id.
        /// </summary>
        void RegisterHotKey(System.Windows.Forms.Keys Key)
        {
            int fsModifiers = 0;

            // Keys.Alt, Keys.Control and Keys.Shift are flag bits above the key code, so each is
            // tested and mapped to its MOD_ value; Control plus Alt gives 0x2 | 0x1 = 0x3.
            if ((Key & System.Windows.Forms.Keys.Alt) == System.Windows.Forms.Keys.Alt)
            {
                fsModifiers |= MOD_ALT;
            }
            if ((Key & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
            {
                fsModifiers |= MOD_CONTROL;
            }
            if ((Key & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift)
            {
                fsModifiers |= MOD_SHIFT;
            }

            // Clearing the three modifier bits leaves the bare key code, passed as the virtual
            // key.
            System.Windows.Forms.Keys vk = Key
                & ~System.Windows.Forms.Keys.Control
                & ~System.Windows.Forms.Keys.Shift
                & ~System.Windows.Forms.Keys.Alt
                ;

            int id = random.Next();

            // The id is stored before registering so UnregisterHotKeys can release it later.
            HotKeyIds.Add(id);

            // EnsureHandle creates the handle when this runs from the constructor, so the hotkeys
            // belong to the window and not to the thread.
            WindowInteropHelper helper = new WindowInteropHelper(this);
            Helper.RegisterHotKey(helper.EnsureHandle(), id, (uint)fsModifiers, (uint)vk);
        }

        #endregion hotkeys

        #region Dependency Properties
        /// <summary>
        /// Text such as "Control+Alt" describing the current modifier choice.
        /// </summary>
        public static readonly DependencyProperty HotKeyCombinationStringProperty = DependencyProperty.Register("HotKeyCombinationString", typeof(string), typeof(MainWindow), new UIPropertyMetadata(string.Empty));
        public string HotKeyCombinationString
        {
            get { return (string)GetValue(HotKeyCombinationStringProperty); }
            set { SetValue(HotKeyCombinationStringProperty, value); }
        }

        /// <summary>
        /// NoPlaceProfiles and HasPlaceProfiles are kept as opposites; OnPlaceProfilesChanged sets
        /// them when the collection is replaced, and the add and remove handlers set them by hand
        /// because adding to or removing from the collection does not run that callback.
        /// </summary>
        public static readonly DependencyProperty NoPlaceProfilesProperty = DependencyProperty.Register("NoPlaceProfiles", typeof(bool), typeof(MainWindow), new UIPropertyMetadata(true));
        public bool NoPlaceProfiles
        {
            get { return (bool)GetValue(NoPlaceProfilesProperty); }
            set { SetValue(NoPlaceProfilesProperty, value); }
        }

        public static readonly DependencyProperty HasPlaceProfilesProperty = DependencyProperty.Register("HasPlaceProfiles", typeof(bool), typeof(MainWindow), new UIPropertyMetadata(false));
        public bool HasPlaceProfiles
        {
            get { return (bool)GetValue(HasPlaceProfilesProperty); }
            set { SetValue(HasPlaceProfilesProperty, value); }
        }

        /// <summary>
        /// The path used by saving on close, by the optional save in Open_Executed and by SaveAs.
        /// </summary>
        public static readonly DependencyProperty SettingsFilenameProperty = DependencyProperty.Register("SettingsFilename", typeof(string), typeof(MainWindow), new UIPropertyMetadata(string.Empty));
        public string SettingsFilename
        {
            get { return (string)GetValue(SettingsFilenameProperty); }
            set { SetValue(SettingsFilenameProperty, value); }
        }

        public static readonly DependencyProperty PlaceProfilesProperty = DependencyProperty.Register("PlaceProfiles", typeof(System.Collections.ObjectModel.ObservableCollection<PlaceProfile>), typeof(MainWindow), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnPlaceProfilesChanged));
        public System.Collections.ObjectModel.ObservableCollection<PlaceProfile> PlaceProfiles
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<PlaceProfile>)GetValue(PlaceProfilesProperty); }
            set { SetValue(PlaceProfilesProperty, value); }
        }
        /// <summary>
        /// A null collection counts as empty: both flags then report no profiles.
        /// </summary>
        private static void OnPlaceProfilesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ((MainWindow)o).NoPlaceProfiles = ((System.Collections.ObjectModel.ObservableCollection<PlaceProfile>)e.NewValue).Count == 0;
                ((MainWindow)o).HasPlaceProfiles = ((System.Collections.ObjectModel.ObservableCollection<PlaceProfile>)e.NewValue).Count > 0;
            }
            else
            {
                ((MainWindow)o).NoPlaceProfiles = true;
                ((MainWindow)o).HasPlaceProfiles = false;
            }
        }

        /// <summary>
        /// Assigning a different profile runs OnProfileChanged, which finds and places that
        /// profile's windows, so selection alone moves windows.
        /// </summary>
        public static readonly DependencyProperty SelectedPlaceProfileProperty = DependencyProperty.Register("SelectedPlaceProfile", typeof(PlaceProfile), typeof(MainWindow), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnProfileChanged));
        public PlaceProfile SelectedPlaceProfile
        {
            get { return (PlaceProfile)GetValue(SelectedPlaceProfileProperty); }
            set { SetValue(SelectedPlaceProfileProperty, value); }
        }

        public static readonly DependencyProperty SelectedDesiredWindowInfoProperty = DependencyProperty.Register("SelectedDesiredWindowInfo", typeof(WindowInfo), typeof(MainWindow), new UIPropertyMetadata(null));
        public WindowInfo SelectedDesiredWindowInfo
        {
            get { return (WindowInfo)GetValue(SelectedDesiredWindowInfoProperty); }
            set { SetValue(SelectedDesiredWindowInfoProperty, value); }
        }

        /// <summary>
        /// The entry that RetrieveLostWindow_Executed acts on.
        /// </summary>
        public static readonly DependencyProperty SelectedWindowInfoProperty = DependencyProperty.Register("SelectedWindowInfo", typeof(WindowInfo), typeof(MainWindow), new UIPropertyMetadata(null));
        public WindowInfo SelectedWindowInfo
        {
            get { return (WindowInfo)GetValue(SelectedWindowInfoProperty); }
            set { SetValue(SelectedWindowInfoProperty, value); }
        }

        /// <summary>
        /// Holds the loaded settings; its PlaceProfiles list is refreshed from the bound collection
        /// only when saving.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings", typeof(WindowPlaceSettings), typeof(MainWindow), new UIPropertyMetadata(null));
        public WindowPlaceSettings Settings
        {
            get { return (WindowPlaceSettings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Backing fields filled by InitCommands; each is exposed through a read-only static
        /// property below.
        /// </summary>
        private static RoutedCommand AddProfile_ = null;
        private static RoutedCommand RemoveProfile_ = null;
        private static RoutedCommand EditWindowInfo_ = null;
        private static RoutedCommand RemoveWindowInfo_ = null;
        private static RoutedCommand SetToCurrentPosition_ = null;
        private static RoutedCommand SetAllToCurrentPositions_ = null;
        private static RoutedCommand RetrieveLostWindow_ = null;
        private static RoutedCommand StartAllWindows_ = null;

        /// <summary>
        /// Creates each routed command with MainWindow as owner and registers a class-level binding
        /// for it; these bindings carry only the command, no handlers.
        /// </summary>
        private static void InitCommands()
        {
            AddProfile_ = new RoutedCommand("AddProfileCommand", typeof(MainWindow));
            CommandManager.RegisterClassCommandBinding(
                typeof(MainWindow),
                new CommandBinding(AddProfile_));

            RemoveProfile_ = new RoutedCommand("RemoveProfileCommand", typeof(MainWindow));
            CommandManager.RegisterClassCommandBinding(
                typeof(MainWindow),
                new CommandBinding(RemoveProfile_));

            SetAllToCurrentPositions_ = new RoutedCommand("SetAllToCurrentPositionsCommand", typeof(MainWindow));
            CommandManager.RegisterClassCommandBinding(
                typeof(MainWindow),
                new CommandBinding(SetAllToCurrentPositions_));

            EditWindowInfo_ = new RoutedCommand("EditWindowInfoCommand", typeof(MainWindow));
            CommandManager.RegisterClassCommandBinding(
                typeof(MainWindow),
                new CommandBinding(EditWindowInfo_));

            RemoveWindowInfo_ = new RoutedCommand("RemoveWindowInfoCommand", typeof(MainWindow));
            CommandManager.RegisterClassCommandBinding(
                typeof(MainWindow),
                new CommandBinding(RemoveWindowInfo_));

            SetToCurrentPosition_ = new RoutedCommand("SetToCurrentPositionCommand", typeof(MainWindow));
            CommandManager.RegisterClassCommandBinding(
                typeof(MainWindow),
                new CommandBinding(SetToCurrentPosition_));

            RetrieveLostWindow_ = new RoutedCommand("RetrieveLostWindowCommand", typeof(MainWindow));
            CommandManager.RegisterClassCommandBinding(
                typeof(MainWindow),
                new CommandBinding(RetrieveLostWindow_));

            StartAllWindows_ = new RoutedCommand("StartAllWindowsCommand", typeof(MainWindow));
            CommandManager.RegisterClassCommandBinding(
                typeof(MainWindow),
                new CommandBinding(StartAllWindows_));

        }

        public static RoutedCommand AddProfileCommand
        {
            get { return AddProfile_; }
        }
        public static RoutedCommand RemoveProfileCommand
        {
            get { return RemoveProfile_; }
        }
        public static RoutedCommand EditWindowInfoCommand
        {
            get { return EditWindowInfo_; }
        }
        public static RoutedCommand RemoveWindowInfoCommand
        {
            get { return RemoveWindowInfo_; }
        }
        public static RoutedCommand SetToCurrentPositionCommand
        {
            get { return SetToCurrentPosition_; }
        }
        public static RoutedCommand SetAllToCurrentPositionsCommand
        {
            get { return SetAllToCurrentPositions_; }
        }
        public static RoutedCommand RetrieveLostWindowCommand
        {
            get { return RetrieveLostWindow_; }
        }
        public static RoutedCommand StartAllWindowsCommand
        {
            get { return StartAllWindows_; }
        }

        #endregion Commands

        #region Misc
        /// <summary>
        /// Refreshes the candidate list with the same filter and sort as the constructor.
        /// </summary>
        private void GetWindowCaptions_Click(object sender, RoutedEventArgs e)
        {
            WindowCaptionsList.ItemsSource = Helper.GetWindowInfos().Where(a => a.IsUseful && a.IsVisible).OrderBy(b => b.Caption);
        }
        #endregion Misc

        #region MenuBar Click/Command Handlers

        /// <summary>
        /// Adds the WindowInfo passed as parameter to every profile once the user confirms it in
        /// the dialog; at least one profile must exist.
        /// </summary>
        private void New_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (PlaceProfiles.Count > 0)
            {
                WindowInfo nwi = (WindowInfo)e.Parameter;
                // The caption filter starts as the full caption and can be edited in the dialog.
                nwi.CaptionFilter = nwi.Caption;

                WindowInfoDialog wid = new WindowInfoDialog(nwi, true);
                if (wid.ShowDialog().Value)
                {
                    foreach (var pp in PlaceProfiles)
                    {
                        // Each profile receives its own WindowInfo.Copy appended at the end, so
                        // the new entry sits at the same index in every profile.
                        pp.WindowInfos.Add(WindowInfo.Copy(nwi));
                    }

                    SelectedPlaceProfile = null;    // Need to do this for the ListView selectionchanged event to fire so that the RecordCount label gets updated
                    // Reselecting also runs OnProfileChanged for the first profile, so its windows
                    // are found and placed.
                    SelectedPlaceProfile = PlaceProfiles.First();
                }
            }
            else
            {
                MessageBox.Show("You must first add a PlaceProfile");
            }
        }

        /// <summary>
        /// Enabled only when the parameter's exact type is WindowInfo; the same GetType test guards
        /// the other WindowInfo and PlaceProfile commands below.
        /// </summary>
        private void New_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter != null && e.Parameter.GetType() == typeof(WindowInfo))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Removes the entry from every profile by its index in the selected profile, relying on
        /// all profiles holding their entries in the same order.
        /// </summary>
        private void RemoveWindowInfo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WindowInfo wi = (WindowInfo)e.Parameter;
            // The default button is No, so pressing Enter keeps the entry.
            var res = MessageBox.Show(string.Format("Remove WindowInfo '{0}'?", wi.Caption),
                    "Remove WindowPlace",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation,
                    MessageBoxResult.No);

            if (res == MessageBoxResult.Yes)
            {
                // wi must belong to SelectedPlaceProfile; if its index there is 2, index 2 is
                // removed in each profile.
                int dex = SelectedPlaceProfile.WindowInfos.IndexOf(wi);

                foreach (var pp in PlaceProfiles)
                {
                    pp.WindowInfos.RemoveAt(dex);
                }

                SelectedPlaceProfile = null;    // Need to do this for the ListView selectionchanged event to fire so that the RecordCount label gets updated
                SelectedPlaceProfile = PlaceProfiles.First();

            }
        }

        private void RemoveWindowInfo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter != null && e.Parameter.GetType() == typeof(WindowInfo))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Edits the entry's matching and startup settings in the dialog and copies them to the
        /// entry at the same index in every profile; the saved rectangles of each profile stay as
        /// they were.
        /// </summary>
        private void EditWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WindowInfo wi = (WindowInfo)e.Parameter;
            int dex = SelectedPlaceProfile.WindowInfos.IndexOf(wi);
            IEnumerable<WindowInfo> allWindows = Helper.GetWindowInfos().Where(a => a.IsUseful && a.IsVisible);
            // Refreshes wi's match against the current windows before the dialog opens.
            wi.FindThisWindow(allWindows, false);

            WindowInfoDialog wid = new WindowInfoDialog(wi , false);
            if (wid.ShowDialog().Value)
            {
                foreach (var pp in PlaceProfiles)
                {
                    // Only these six fields are shared across profiles; position data stays per
                    // profile.
                    pp.WindowInfos[dex].CaptionFilter = wi.CaptionFilter;
                    pp.WindowInfos[dex].CaptionFilterType = wi.CaptionFilterType;
                    pp.WindowInfos[dex].AllowStartup = wi.AllowStartup;
                    pp.WindowInfos[dex].StartupArguments = wi.StartupArguments;
                    pp.WindowInfos[dex].IgnorePlacementAndSize = wi.IgnorePlacementAndSize;
                    pp.WindowInfos[dex].ModuleFullFilename = wi.ModuleFullFilename;
                }
            }
        }

        private void EditWindow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter != null && e.Parameter.GetType() == typeof(WindowInfo))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Records the live rectangle of one entry's window into that entry only.
        /// </summary>
        private void SetToCurrentPosition_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WindowInfo wi = (WindowInfo)e.Parameter;

            IEnumerable<WindowInfo> allWindows = Helper.GetWindowInfos().Where(a => a.IsUseful && a.IsVisible);
            wi.FindThisWindow(allWindows, false);

            // An entry whose window is not found keeps its previous rectangle.
            if(wi.IsFound)
            {
                wi.CurrentRectangle = Helper.GetWindowRectangle(wi.hWnd);
            }
        }

        private void SetToCurrentPosition_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only if the entry was found by its latest FindThisWindow search.
            if (e.Parameter != null && e.Parameter.GetType() == typeof(WindowInfo))
            {
                e.CanExecute = ((WindowInfo)e.Parameter).IsFound;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Acts on SelectedWindowInfo rather than on the command parameter; the parameter only
        /// enables the command.
        /// </summary>
        private void RetrieveLostWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IEnumerable<WindowInfo> allWindows = Helper.GetWindowInfos().Where(a => a.IsUseful && a.IsVisible);
            SelectedWindowInfo.FindThisWindow(allWindows, true);

            // new Point() is the origin (0,0), which is what Move receives.
            SelectedWindowInfo.Move(new Point());
        }

        private void RetrieveLostWindow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter != null && e.Parameter.GetType() == typeof(WindowInfo))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Static because it is the dependency property callback, with the window passed in as o;
        /// runs on each change of SelectedPlaceProfile and is also called directly by
        /// RefreshProfile_Executed. A null new value does nothing.
        /// </summary>
        private static void OnProfileChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                PlaceProfile pp = (PlaceProfile)e.NewValue;
                // Windows are matched and placed only for a valid profile. An invalid profile
                // raises a warning instead, and no window is moved by an earlier match.
                if (pp.IsValid)
                {
                    IEnumerable<WindowInfo> allWindows = Helper.GetWindowInfos().Where(a => a.IsUseful && a.IsVisible);

                    foreach (WindowInfo wi in pp.WindowInfos)
                    {
                        wi.FindThisWindow(allWindows, false);
                    }
                }
                else
                {
                    ((MainWindow)o).notifier.Info = new PlaceProfileNotificationInfo("The PlaceProfile is not Valid. Perhaps a FilterCaption is not set on a WindowInfo", pp);
                    ((MainWindow)o).notifier.Notify();
                    return;
                }

                // The windows are moved to the profile's saved rectangles.
                pp.PlaceWindows();

                ((MainWindow)o).notifier.Info = new PlaceProfileNotificationInfo("Profile Changed Ok", pp);
                ((MainWindow)o).notifier.Notify();
            }
        }

        /// <summary>
        /// Creates a profile labelled by count, so with two profiles the new one is "PlaceProfile
        /// #3", and fills it with copies of the first profile's entries so all profiles hold the
        /// same entries in the same order.
        /// </summary>
        private void AddProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PlaceProfile pp = new PlaceProfile();
            pp.Label = string.Format("PlaceProfile #{0}", PlaceProfiles.Count + 1);

            if (PlaceProfiles.Count > 0)
                PlaceProfiles.First().WindowInfos.ForEach(a => pp.WindowInfos.Add(WindowInfo.Copy(a)));

            PlaceProfiles.Add(pp);
            // Index is the zero-based position, 2 in that example; RemoveProfile_Executed
            // renumbers after removals.
            pp.Index = PlaceProfiles.Count - 1;

            // Set by hand because Add does not run OnPlaceProfilesChanged.
            NoPlaceProfiles = false;
            HasPlaceProfiles = true;

            // Selecting the new profile runs OnProfileChanged, which finds and places its windows.
            SelectedPlaceProfile = pp;

            // Re-registers so the new profile gets the hotkey for its position number.
            UnregisterHotKeys();
            RegisterHotKeys();
        }

        private void AddProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Removes a profile after confirmation, then renumbers the rest and rebuilds the hotkeys.
        /// </summary>
        private void RemoveProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PlaceProfile pp = (PlaceProfile)e.Parameter;
            var res = MessageBox.Show(string.Format("Remove this PlaceProfile '{0}'?", pp.Label),
                    "Remove PlaceProfile",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation);

            if (res == MessageBoxResult.Yes)
            {

                UnregisterHotKeys();

                PlaceProfiles.Remove(pp);

                // Index values are renumbered from 0 to match positions again; removing the first
                // of three turns indices 1 and 2 into 0 and 1.
                int dex = 0;
                foreach (var item in PlaceProfiles)
                {
                    item.Index = dex;
                    dex += 1;
                }

                // The first remaining profile is selected and placed; with none left, the flags
                // are reset by hand because Remove does not run OnPlaceProfilesChanged.
                if (PlaceProfiles.Count > 0)
                    SelectedPlaceProfile = PlaceProfiles.First();
                else
                {
                    SelectedPlaceProfile = null;
                    NoPlaceProfiles = true;
                    HasPlaceProfiles = false;
                }

                // Keys follow the new positions, so the former second profile now answers to the
                // key for 1.
                RegisterHotKeys();
            }
        }

        private void RemoveProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter != null && e.Parameter.GetType() == typeof(PlaceProfile))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Places a profile's windows even when it is already selected: an unchanged assignment
        /// runs no callback, so OnProfileChanged is also called directly. The hotkey handler and
        /// StartAllWindows_Executed reach this through NavigationCommands.Refresh.
        /// </summary>
        private void RefreshProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var oldPP = SelectedPlaceProfile;

            SelectedPlaceProfile = (PlaceProfile)e.Parameter;

            OnProfileChanged(this, new DependencyPropertyChangedEventArgs(SelectedPlaceProfileProperty, oldPP, e.Parameter));
        }

        private void RefreshProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter != null && e.Parameter.GetType() == typeof(PlaceProfile))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// After confirmation, overwrites the parameter profile's saved rectangles with where its
        /// windows are now; entries whose windows are not found keep their saved rectangles.
        /// </summary>
        private void SetAllToCurrentPositions_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var res = MessageBox.Show("Are you sure you want to update this Profile with the Current Window Placements?",
                    "Set All Window Placements",
                    MessageBoxButton.YesNo);

            if (res == MessageBoxResult.Yes)
            {
                PlaceProfile pp = (PlaceProfile)e.Parameter;

                // One window snapshot is taken, and every entry is matched against it.
                IEnumerable<WindowInfo> allWindows = Helper.GetWindowInfos().Where(a => a.IsUseful && a.IsVisible);

                foreach (WindowInfo wi in pp.WindowInfos)
                {
                    wi.FindThisWindow(allWindows, false);

                    if (wi.IsFound)
                    {
                        wi.CurrentRectangle = Helper.GetWindowRectangle(wi.hWnd);
                    }
                }
            }
        }

        private void SetAllToCurrentPositions_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter != null && e.Parameter.GetType() == typeof(PlaceProfile))
            {
                // Disabled for a profile with no entries.
                e.CanExecute = ((PlaceProfile)e.Parameter).WindowInfos.Count > 0;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Acts on SelectedPlaceProfile whatever profile is passed: starts the program of each
        /// entry whose window is not found and that allows startup, then places the windows.
        /// </summary>
        private void StartAllWindows_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!SelectedPlaceProfile.WindowInfos.Any(a => a.AllowStartup))
            {
                MessageBox.Show("No WindowInfos AllowStartup. No action taken.", "Warning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Records whether any start succeeded; only then are the wait and refresh needed.
            bool startedOne = false;

            IEnumerable<WindowInfo> allWindows = Helper.GetWindowInfos().Where(a => a.IsUseful && a.IsVisible);

            foreach (WindowInfo wi in SelectedPlaceProfile.WindowInfos)
            {
                wi.FindThisWindow(allWindows, false);

                if (!wi.IsFound && wi.AllowStartup)
                {
                    try
                    {
                        System.Diagnostics.Process process = new System.Diagnostics.Process();

                        // Program and arguments come from the entry; a failure to start is
                        // reported and the loop continues with the next entry.
                        System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo(wi.ModuleFullFilename, wi.StartupArguments);
                        process.StartInfo = si;

                        process.Start();
                        startedOne = true;
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(string.Format("Unable to start '{0}'.\n\nArguments: '{1}'", wi.ModuleFullFilename, wi.StartupArguments), "Unable to Start Application", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }

            if (startedOne)
            {
                // Blocks the UI thread for StartupWaitTime so new windows can appear before the
                // Refresh command searches for them and places them.
                System.Threading.Thread.Sleep(Settings.StartupWaitTime);
                NavigationCommands.Refresh.Execute(SelectedPlaceProfile, this);
            }
        }

        private void StartAllWindows_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter != null && e.Parameter.GetType() == typeof(PlaceProfile))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        #endregion MenuBar Click/Command Handlers

        /// <summary>
        /// Writes the collection back into the settings, stamps the session time, saves the file
        /// and remembers its path, then releases the hotkeys.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            notifier.Close();

            Settings.PlaceProfiles = PlaceProfiles.ToList();
            Settings.LastSession = DateTime.Now;

            WindowPlaceSettings.Save(Settings, SettingsFilename);

            // The constructor reads this on the next start to load the same file.
            WindowPlace.Properties.Settings.Default["SettingsFilename"] = SettingsFilename;
            WindowPlace.Properties.Settings.Default.Save();

            UnregisterHotKeys();
        }

        /// <summary>
        /// Minimizing hides the window; NotifyIcon_MouseDoubleClick brings it back.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                Hide();
            }

            base.OnStateChanged(e);
        }

        /// <summary>
        /// Optionally saves the current profiles to the current file, then loads another settings
        /// file and rebinds the profiles and hotkeys to it.
        /// </summary>
        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var res = MessageBox.Show("Save current Settings?",
                "Save Settings",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (res == MessageBoxResult.Yes)
            {
                Settings.PlaceProfiles = PlaceProfiles.ToList();
                WindowPlaceSettings.Save(Settings, SettingsFilename);
            }

            var ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            ofd.AutoUpgradeEnabled = true;
            ofd.Multiselect = false;

            // Cancelling the dialog leaves everything unchanged.
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // The file becomes the current one only once it has loaded, so a failed load
                    // keeps the current settings and file.
                    Settings = WindowPlaceSettings.Load(ofd.FileName);
                    SettingsFilename = ofd.FileName;
                    // PlaceProfiles is replaced, not modified, so OnPlaceProfilesChanged updates
                    // the empty-state flags.
                    PlaceProfiles = new System.Collections.ObjectModel.ObservableCollection<PlaceProfile>(Settings.PlaceProfiles);

                    // The handler formats the loaded combination and registers the hotkeys again
                    // for the loaded profiles.
                    Settings.HotKeyCombinationChanged += Settings_HotKeyCombinationChanged;
                    // The subscription starts only after loading, so the handler is called once by
                    // hand for the loaded values.
                    Settings_HotKeyCombinationChanged(Settings, EventArgs.Empty);
                }
                catch (Exception)
                {
                    // Any exception in the block is reported with this single message.
                    MessageBox.Show("Unable to open this Settings file");
                }
            }
        }

        private void Open_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Picks a new file, makes it the current settings file and saves the profiles there.
        /// </summary>
        private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "xml files (*.xml)|*.xml";
            sfd.SupportMultiDottedExtensions = true;
            sfd.OverwritePrompt = true;
            sfd.AutoUpgradeEnabled = true;

            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Set before saving, so Window_Closing and later saves also write to the new path.
                SettingsFilename = sfd.FileName;

                Settings.PlaceProfiles = PlaceProfiles.ToList();
                WindowPlaceSettings.Save(Settings, SettingsFilename);
            }
        }

        private void SaveAs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Restores the window hidden by OnStateChanged; WindowState is reset because Show alone
        /// would leave it minimized.
        /// </summary>
        private void NotifyIcon_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Show();

            WindowState = System.Windows.WindowState.Normal;
        }
    }
}
