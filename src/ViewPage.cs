/*
 * A content page that builds its own view model with new T() and makes it the page's binding
 * context.
 */
using Xamarin.Forms;

namespace FentaRel
{
    public class ViewPage<T> : ContentPage where T : IViewModel, new()
    {
        private readonly T gViewModel;

        public T ViewModel
        {
            get
            {
                return gViewModel;
            }
        }

        public ViewPage()
        {
            gViewModel = new T();
            BindingContext = gViewModel;
        }
    }
}
