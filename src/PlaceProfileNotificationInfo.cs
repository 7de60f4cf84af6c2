/*
 * Pairs a message with a PlaceProfile in a read-only bindable object. Both values are fixed by the
 * constructor, which also raises change notices for both property names, before any caller could
 * have subscribed to them.
 */
using WindowPlace.Common;
namespace WindowPlace
{
    public class PlaceProfileNotificationInfo : BindableObject
    {
        #region Backing Variables
        private string Message_;
        private PlaceProfile PlaceProfile_;
        #endregion
        #region Construction
        public PlaceProfileNotificationInfo(string Message, PlaceProfile PlaceProfile)
        {
            Message_ = Message;
            PlaceProfile_ = PlaceProfile;

            RaisePropertyChanged("PlaceProfile");
            RaisePropertyChanged("Message");
        }
        #endregion

        #region Properties
        public string Message 
        {
            get
            {
                return Message_;
            }
        }

        public PlaceProfile PlaceProfile
        {
            get
            {
                return PlaceProfile_;
            }
        }
        #endregion
    }
}
