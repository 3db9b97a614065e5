/*
 * Base for pages bound to a fresh ViewModel instance.
 */
using Xamarin.Forms;

namespace FentaRel
{
    public class PageBase : ViewPage<ViewModel>
    {
        public PageBase():base()
        {
        
        }
    }
}
