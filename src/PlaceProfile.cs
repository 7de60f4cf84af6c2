using System.Collections.Generic;
using System.Linq;
using WindowPlace.Common;

namespace WindowPlace
{
    /// <summary>
    /// A named set of windows and the rectangles they are placed at when the profile is chosen.
    /// </summary>
    public class PlaceProfile : BindableObject
    {
        #region Backing Variables
        private string Label_ = null;
        private int Index_ = 0;
        private List<WindowInfo> WindowInfos_ = new List<WindowInfo>();
        #endregion

        #region Properties
        public string Label
        {
            get
            {
                return Label_;
            }
            set
            {
                Label_ = value;
                RaisePropertyChanged("Label");
            }
        }

        public int Index
        {
            get
            {
                return Index_;
            }
            set
            {
                Index_ = value;
                RaisePropertyChanged("Index");
            }
        }

        public List<WindowInfo> WindowInfos
        {
            get
            {
                return WindowInfos_;
            }
            set
            {
                WindowInfos_ = value;
                RaisePropertyChanged("WindowInfos");
            }
        }

        /// <summary>
        /// Every WindowInfo needs what FindThisWindow matches on: a CaptionFilter, unless its
        /// CaptionFilterType is Anything, and a ModuleFullFilename.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return WindowInfos_.All(a =>
                    (a.CaptionFilterType == StringFilterTypeEnum.Anything || !string.IsNullOrEmpty(a.CaptionFilter))
                    && !string.IsNullOrEmpty(a.ModuleFullFilename));
            }
        }
        #endregion

        #region MovingAndArranging
        /// <summary>
        /// Moves each found window to its CurrentRectangle, unless it ignores placement and size.
        /// </summary>
        public void PlaceWindows()
        {
            foreach (WindowInfo wi in WindowInfos_.Where(a => a.IsFound && !a.IgnorePlacementAndSize))
            {
                Helper.SetWindowRectangle(wi.hWnd, wi.CurrentRectangle);
            }
        }
        #endregion
    }
}
