/*
 * Holds per-channel settings objects, each with a name, a visibility flag and a selection flag
 * that raise change notification when set.
 */
namespace NS_3D_Projection.ViewModels
{
    internal class SettingsViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// One slot per possible channel; every slot starts null, since nothing here fills the
        /// array.
        /// </summary>
        ChannelValues[] ChValues = new ChannelValues[ViewerConsts.maxChannels];
        public SettingsViewModel()
        {

        }

    }

    internal class ChannelValues : NotifyPropertyChanged
    {
        string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged(nameof(Name)); }
        }

        bool _Visible;
        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; OnPropertyChanged(nameof(Visible)); }
        }

        bool _Selected;
        public bool Selected
        {
            get { return _Selected; }
            set { _Selected = value; OnPropertyChanged(nameof(Selected)); }
        }

        public ChannelValues()
        {

        }
    }
}
