/*
 * WebView subclass whose only member is a constructor that calls the base constructor.
 */
using Xamarin.Forms;
namespace CYDEVEX.View
{
    public class CustomWebView : WebView
    {
        public CustomWebView() : base()
        {
        }
    }
}
