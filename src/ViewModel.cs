using System.ComponentModel;
using I18NPortable;

namespace FentaRel
{
    public class ViewModel: IViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// This is evaluated on every access, so bindings such as Strings[FentaRel] use the current
        /// I18N instance.
        /// </summary>
        public II18N Strings => I18N.Current;

        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
