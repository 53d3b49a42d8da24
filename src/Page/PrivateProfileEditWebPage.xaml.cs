/*
 * Shows a web address in a WebView under a given title. The constructor sets the page title and
 * loads url as the view's source.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CYDEVEX.View;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateProfileEditWebPage : ContentPage
    {
        private string url;
        private string title;

        public PrivateProfileEditWebPage(string url, string title)
        {
            InitializeComponent();
            
            this.url = url;
            this.title = title;

            Title = this.title;

            webView.Source = new UrlWebViewSource() { Url = url };
        }
    }
}
