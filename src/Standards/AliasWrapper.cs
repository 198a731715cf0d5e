/*
 * Holds one alias string and raises PropertyChanged with the name "Alias" each time the property
 * is set, so bound listeners see edits.
 */
using System.ComponentModel;

namespace MimeRo.Standards
{
    public class AliasWrapper : INotifyPropertyChanged
    {
        private string alias;
        public string Alias
        {
            get => alias;
            set
            {
                alias = value;
                OnPropertyChanged("Alias");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

		public AliasWrapper()
		{
        }

		public AliasWrapper(string aliasName, System.ComponentModel.PropertyChangedEventHandler eh)
		{
			// The field is set directly, so the initial value fires no notification; the handler
			// is attached only afterwards.
			alias = aliasName;

			PropertyChanged += eh;
		}

		protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
