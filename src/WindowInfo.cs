/*
 * Describes one top-level window in two parts. The first is a saved matching rule: a caption
 * filter, a filter type and a module path. The second is live state: the handle, the caption, a
 * found flag and the current rectangle. Helper.GetWindowInfos builds one of these for each window
 * on screen. A saved entry calls FindThisWindow on that list to bind to a live handle. Only after
 * a successful find can Move shift CurrentRectangle and push it to the window through
 * Helper.SetWindowRectangle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using WindowPlace.Common;
using System.Xml.Serialization;
using System.Linq;
using System.IO;

namespace WindowPlace
{
    public class WindowInfo : BindableObject
    {
        #region Backing Variables
        private bool IsVisible_ = false;
        private string Caption_ = null;
        private bool AllowStartup_ = false;
        private string StartupArguments_ = null;
        private IntPtr hWnd_ = IntPtr.Zero;
        private string ModuleFullFilename_ = null;
        private string CaptionFilter_ = null;
        /// <summary>
        /// A new entry matches captions by prefix unless another filter type is set.
        /// </summary>
        private StringFilterTypeEnum CaptionFilterType_ = StringFilterTypeEnum.StartsWith;
        /// <summary>
        /// Only FindThisWindow changes this; Move refuses to act while it is false.
        /// </summary>
        private bool IsFound_ = false;

        private bool IgnorePlacementAndSize_ = false;

        /// <summary>
        /// Width and Height are derived from this rectangle, and the Left and Top setters shift it
        /// without changing its size.
        /// </summary>
        private RECT CurrentRectangle_ = new RECT();
        /// <summary>
        /// Kept apart from CurrentRectangle_; Copy does not carry it over.
        /// </summary>
        private RECT Rectangle_ = new RECT();
        #endregion

        #region Visibility
        #region Visible
        public bool IsVisible
        {
            get
            {
                return IsVisible_;
            }
            // Unlike most setters here, this raises no change notice; Helper.GetWindowInfos fills
            // it from IsWindowVisible.
            set
            {
                IsVisible_ = value;
            }
        }
        #endregion
        #region Useful
        /// <summary>
        /// A Useful Window is one with a non blank Caption and can be sized
        /// </summary>
        public bool IsUseful
        {
            // Example: caption "Notepad" with rectangle 0,0,800,600 is useful; a blank caption, or
            // a rectangle whose Right equals its Left, is not.
            get
            {
                return !string.IsNullOrWhiteSpace(this.Caption) && this.Width > 0 && this.Height > 0;
            }
        }

        #endregion
        #endregion

        #region Name
        public string Caption
        {
            get
            {
                return Caption_;
            }
            set
            {
                Caption_ = value;
                RaisePropertyChanged("Caption");
            }
        }
        #endregion

        #region Startup
        public bool AllowStartup
        {
            get
            {
                return AllowStartup_;
            }
            set
            {
                AllowStartup_ = value;
                RaisePropertyChanged("AllowStartup");
            }
        }
        public string StartupArguments
        {
            get
            {
                return StartupArguments_;
            }
            set
            {
                StartupArguments_ = value;
                RaisePropertyChanged("StartupArguments");
            }
        }
        /// <summary>
        /// A handle is only valid while its window exists, so it is left out of XML; after loading,
        /// FindThisWindow supplies it again.
        /// </summary>
        [XmlIgnore]
        public IntPtr hWnd
        {
            get
            {
                return hWnd_;
            }
            set
            {
                hWnd_ = value;
            }
        }
        public string ModuleFullFilename {
            get 
            {
                return ModuleFullFilename_;
            }
            set 
            {
                ModuleFullFilename_ = value;
                RaisePropertyChanged("ModuleFullFilename");
                // ModuleFilename is derived from the full path, so its notice must go out here
                // too.
                RaisePropertyChanged("ModuleFilename");
            }
        }
        public string ModuleFilename
        {
            get 
            {
                // Example: C:\Apps\tool.exe gives tool.exe; a null path gives null.
                return Path.GetFileName(ModuleFullFilename_);
            }
        }
        #endregion

        #region Matching and Finding
        public string CaptionFilter 
        {
            get
            {
                return CaptionFilter_;
            }
            set
            {
                CaptionFilter_ = value;
                RaisePropertyChanged("CaptionFilter");
            }
        }

        public StringFilterTypeEnum CaptionFilterType
        {
            get
            {
                return CaptionFilterType_;
            }
            set
            {
                CaptionFilterType_ = value;
                RaisePropertyChanged("CaptionFilterType");
            }
        }

        /// <summary>
        /// Compares upper-cased copies, so case is ignored: caption "My Document - Editor" passes
        /// StartsWith "my doc". Anything returns true without reading either string. Every other
        /// type needs both strings to be non-null, and unknown values fall back to Exact.
        /// </summary>
        private bool CaptionsMatch(string Caption, string CaptionFilter, StringFilterTypeEnum FilterType)
        {


            switch (FilterType)
            {
                case StringFilterTypeEnum.Exact:
                    return (Caption.ToUpper() == CaptionFilter.ToUpper());
                case StringFilterTypeEnum.StartsWith:
                    return (Caption.ToUpper().StartsWith(CaptionFilter.ToUpper()));
                case StringFilterTypeEnum.EndsWith:
                    return (Caption.ToUpper().EndsWith(CaptionFilter.ToUpper()));
                case StringFilterTypeEnum.Contains:
                    return (Caption.ToUpper().Contains(CaptionFilter.ToUpper()));
                case StringFilterTypeEnum.Anything:
                    return true;
                default:
                    return (Caption.ToUpper() == CaptionFilter.ToUpper());
            }
        }

        /// <summary>
        /// By default, binds to the first window in the list whose caption passes the filter and
        /// whose module path equals ModuleFullFilename, ignoring case. With UsehWnd it instead
        /// looks up the handle this entry already holds, for processes with several windows. Either
        /// way IsFound and IsNotFound are announced.
        /// </summary>
        public bool FindThisWindow(IEnumerable<WindowInfo> Windows, bool UsehWnd = false)
        {
            if (!UsehWnd)
            {
                //try and find by caption & Module Name
                if (Windows.Any(a => CaptionsMatch(a.Caption, CaptionFilter_, CaptionFilterType_) && (a.ModuleFullFilename.ToUpper() == ModuleFullFilename.ToUpper())))
                {
                    // Repeats the predicate from Any, so with two matching windows the earlier one
                    // in the list wins. Helper gives unreadable processes an empty path, so an
                    // entry saved with an empty path matches any of them.
                    WindowInfo TempWindow = Windows.First(a => CaptionsMatch(a.Caption, CaptionFilter_, CaptionFilterType_) && (a.ModuleFullFilename.ToUpper() == ModuleFullFilename.ToUpper()));

                    hWnd = TempWindow.hWnd;
                    this.Caption = TempWindow.Caption;
                    IsFound_ = true;

                    RaisePropertyChanged("IsFound");
                    RaisePropertyChanged("IsNotFound");

                    return true;
                }
                else
                {
                    // The caption search clears the handle when nothing matches; the handle branch
                    // below keeps the old handle on failure.
                    hWnd = IntPtr.Zero;
                    IsFound_ = false;

                    RaisePropertyChanged("IsFound");
                    RaisePropertyChanged("IsNotFound");

                    return false;
                }
            }
            else
            {
                //Try and find by just hWnd (used for processes with multiple windows)
                if (Windows.Any(a => a.hWnd == hWnd))
                {
                    // Only the caption really changes here; the handle is written back with the
                    // same value.
                    WindowInfo TempWindow = Windows.First(a => a.hWnd == hWnd);
                    hWnd = TempWindow.hWnd;
                    this.Caption = TempWindow.Caption;
                    IsFound_ = true;

                    RaisePropertyChanged("IsFound");
                    RaisePropertyChanged("IsNotFound");

                    return true;
                }
                else
                {
                    IsFound_ = false;

                    RaisePropertyChanged("IsFound");
                    RaisePropertyChanged("IsNotFound");

                    return false;
                }
            }
        }
        #endregion

        #region MovingAndArranging
        /// <summary>
        /// Moves the window's top-left corner to Location, keeps the stored size, then brings the
        /// window to the front. Point coordinates are truncated to int, so X 100.7 becomes 100.
        /// Without a prior successful find it shows an error box instead.
        /// </summary>
        public void Move(Point Location)
        {
            bool Success = false;
            if (IsFound)
            {
                // Each setter moves the opposite edge by the same amount. Example: rectangle
                // 10,20,410,320 moved to (100,50) becomes 100,50,500,350, and MoveWindow gets x
                // 100, y 50, width 400, height 300.
                Top = (int)Location.Y;
                Left = (int)Location.X;

                Success = true;
                // Sends the whole CurrentRectangle, so any size stored in it is applied along with
                // the new position.
                Helper.SetWindowRectangle(hWnd, CurrentRectangle);
                Helper.SetForegroundWindow(hWnd);
            }
            else
            {
                Success = false;
            }

            if (!Success)
                MessageBox.Show(string.Format("Unable to Move Window '{0}'", Caption), "Error", MessageBoxButton.OK);
        }

        public bool IsFound
        {
            get 
            {
                return IsFound_;
            }
        }

        /// <summary>
        /// Derived from IsFound, so FindThisWindow raises its notice together with IsFound's.
        /// </summary>
        public bool IsNotFound
        {
            get 
            {
                return !IsFound;
            }
        }
        #endregion

        #region Placements
        public bool IgnorePlacementAndSize
        {
            get
            {
                return IgnorePlacementAndSize_;
            }
            set
            {
                IgnorePlacementAndSize_ = value;

                RaisePropertyChanged("IgnorePlacementAndSize");
            }
        }
        public int Top
        {
            get
            {
                return CurrentRectangle_.Top;
            }
            set
            {
                // Bottom must be set before Top because Height reads the old Top. Example: Top 20
                // and Bottom 320 set to Top 50 gives Bottom 350. Swapping the two lines would
                // leave Bottom at 320 and shrink the window.
                CurrentRectangle_.Bottom = value + Height;
                CurrentRectangle_.Top = value;
                RaisePropertyChanged("CurrentRectangle");
                RaisePropertyChanged("Top");
                RaisePropertyChanged("LocationString");
            }
        }
        public int Left 
        {
            get
            {
                return CurrentRectangle_.Left;
            }
            set
            {
                // Same order as Top: Right is moved first, while Width still uses the old Left.
                CurrentRectangle_.Right = value + Width;
                CurrentRectangle_.Left = value;
                RaisePropertyChanged("CurrentRectangle");
                RaisePropertyChanged("Left");
                RaisePropertyChanged("LocationString");
            }
        }
        public int Width
        {
            get
            {
                // Zero or negative when Right is not past Left, which IsUseful rejects.
                return CurrentRectangle_.Right - CurrentRectangle_.Left;
            }
        }
        public int Height
        {
            get
            {
                return CurrentRectangle_.Bottom - CurrentRectangle_.Top;
            }
        }
        #endregion

        #region Positional
        /// <summary>
        /// The Current Rectangle for the Window (including all borders and toolbars)
        /// </summary>
        public RECT CurrentRectangle
        {
            get
            {
                return CurrentRectangle_;
            }
            set
            {
                // A whole new rectangle can change every derived value, so notices go out for all
                // of them.
                CurrentRectangle_ = value;
                RaisePropertyChanged("CurrentRectangle");
                RaisePropertyChanged("Top");
                RaisePropertyChanged("Left");
                RaisePropertyChanged("Width");
                RaisePropertyChanged("Height");
                RaisePropertyChanged("LocationString");
                RaisePropertyChanged("SizeString");
            }
        }
        /// <summary>
        /// The Non Current Rectangle for the Window (including all borders and toolbars)
        /// </summary>
        public RECT Rectangle
        {
            get
            {
                return Rectangle_;
            }
            set
            {
                Rectangle_ = value;
            }
        }
        #endregion

        #region Strings for Location and Size
        public string LocationString 
        {
            get
            {
                // Example: Left 100, Top 50 gives "100left 50top".
                return string.Format("{0}left {1}top", Left, Top);
            }
        }
        public string SizeString
        {
            get
            {
                // Example: Width 400, Height 300 gives "400w 300h".
                return string.Format("{0}w {1}h", Width, Height);
            }
        }
        #endregion

        #region Overloads
        public override string ToString()
        {
            return string.Format("WindowInfo: {0} (Filter = {1}), Location={2}, Size={3}", this.Caption, this.CaptionFilter, this.LocationString, this.SizeString);
        }
        #endregion

        #region Utility
        /// <summary>
        /// Builds a new entry with the source's matching rule and current rectangle. It has an
        /// empty caption, a zero handle and IsFound false, so it must be found again before Move
        /// works. AllowStartup, StartupArguments, IgnorePlacementAndSize and Rectangle are not
        /// copied.
        /// </summary>
        public static WindowInfo Copy(WindowInfo SourceWindowInfo) 
        {
            
            return new WindowInfo()
            {
                Caption = string.Empty,
                CaptionFilter = SourceWindowInfo.CaptionFilter,
                CaptionFilterType = SourceWindowInfo.CaptionFilterType,
                ModuleFullFilename = SourceWindowInfo.ModuleFullFilename,
                CurrentRectangle = new RECT() {
                    Top = SourceWindowInfo.CurrentRectangle.Top,
                    Bottom = SourceWindowInfo.CurrentRectangle.Bottom,
                    Left = SourceWindowInfo.CurrentRectangle.Left,
                    Right = SourceWindowInfo.CurrentRectangle.Right
                }
            };
        }
        #endregion
    }
}
