using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using WindowPlace.Common;

namespace WindowPlace
{
    /// <summary>
    /// Everything that is kept between sessions: the profiles and the hotkey modifiers. It is
    /// saved as XML.
    /// </summary>
    public class WindowPlaceSettings : BindableObject
    {
        #region Backing Variables
        private List<PlaceProfile> PlaceProfiles_ = new List<PlaceProfile>();
        private bool PlusShift_ = false;
        private bool PlusControl_ = false;
        private bool PlusAlt_ = false;
        private int StartupWaitTime_ = 5000;
        private DateTime LastSession_ = DateTime.MinValue;
        private Version Version_ = null;
        #endregion

        /// <summary>
        /// Raised when PlusShift, PlusControl or PlusAlt changes, so that the hotkeys are
        /// registered again.
        /// </summary>
        public event EventHandler HotKeyCombinationChanged;

        #region Profiles
        public List<PlaceProfile> PlaceProfiles
        {
            get
            {
                return PlaceProfiles_;
            }
            set
            {
                PlaceProfiles_ = value;
                RaisePropertyChanged("PlaceProfiles");
            }
        }
        #endregion

        #region Hotkeys
        public bool PlusShift
        {
            get
            {
                return PlusShift_;
            }
            set
            {
                PlusShift_ = value;
                RaisePropertyChanged("PlusShift");
                RaiseHotKeyCombinationChanged();
            }
        }

        public bool PlusControl
        {
            get
            {
                return PlusControl_;
            }
            set
            {
                PlusControl_ = value;
                RaisePropertyChanged("PlusControl");
                RaiseHotKeyCombinationChanged();
            }
        }

        public bool PlusAlt
        {
            get
            {
                return PlusAlt_;
            }
            set
            {
                PlusAlt_ = value;
                RaisePropertyChanged("PlusAlt");
                RaiseHotKeyCombinationChanged();
            }
        }

        private void RaiseHotKeyCombinationChanged()
        {
            if (HotKeyCombinationChanged != null)
                HotKeyCombinationChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Session
        /// <summary>
        /// Milliseconds to wait for started programs to open their windows.
        /// </summary>
        public int StartupWaitTime
        {
            get
            {
                return StartupWaitTime_;
            }
            set
            {
                StartupWaitTime_ = value;
                RaisePropertyChanged("StartupWaitTime");
            }
        }

        public DateTime LastSession
        {
            get
            {
                return LastSession_;
            }
            set
            {
                LastSession_ = value;
                RaisePropertyChanged("LastSession");
            }
        }

        /// <summary>
        /// XmlSerializer writes a System.Version as an empty element, so the file keeps it as
        /// VersionString.
        /// </summary>
        [XmlIgnore]
        public Version Version
        {
            get
            {
                return Version_;
            }
            set
            {
                Version_ = value;
                RaisePropertyChanged("Version");
            }
        }

        [XmlElement("Version")]
        public string VersionString
        {
            get
            {
                return Version_ == null ? null : Version_.ToString();
            }
            set
            {
                Version = value == null ? null : new Version(value);
            }
        }
        #endregion

        #region Loading and Saving
        /// <summary>
        /// Reads the settings from the file. Where there is no file yet, as on the first start,
        /// the settings are new, with Control and Alt set so that bare digit keys are never
        /// taken as system-wide hotkeys.
        /// </summary>
        public static WindowPlaceSettings Load(string fileName)
        {
            if (!File.Exists(fileName))
                return new WindowPlaceSettings() { PlusControl = true, PlusAlt = true };

            using (var stream = File.OpenRead(fileName))
            {
                return (WindowPlaceSettings)new XmlSerializer(typeof(WindowPlaceSettings)).Deserialize(stream);
            }
        }

        public static void Save(WindowPlaceSettings Settings, string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(WindowPlaceSettings)).Serialize(stream, Settings);
            }
        }
        #endregion
    }
}
