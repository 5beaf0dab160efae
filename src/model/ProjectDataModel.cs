/*
 * Holds a project's numeric ID and optional title for data binding; both setters store the value
 * and then raise PropertyChanged with an empty property name instead of their own, with no
 * validation and no change flag.
 */
using System.ComponentModel;

namespace DTDR_Next.model
{
    class ProjectDataModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
            }
        }

        private int _ID;        //< ID
        private string? _Title;      //< タイトル

        public int ID
        {
            get { return _ID; }
            set
            {
                _ID = value;
                NotifyPropertyChanged("");
            }
        }

        public string? Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                NotifyPropertyChanged("");
            }
        }
    }
}
