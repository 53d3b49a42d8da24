using System;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using CYDEVEX.Model;
using CYDEVEX.Images;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateProfileEditTwoFactorOverview : ContentPage
    {
        public PrivateProfileEditTwoFactorOverview()
        {
            InitializeComponent();

            Title = "Two-Factor Authentication";

            imgShield.Source = ImageManager.Instance.CreateImageSource("shield", 100, 100);
            imgPhone.Source = ImageManager.Instance.CreateImageSource("smartphone", 100, 100);            
            imgCheck.Source = ImageManager.Instance.CreateImageSource("check_box", 100, 100);
        }

        private async void Continue_Clicked(object sender, EventArgs e)
        {
            // The current phone is passed in both display and value form. SMS verification sends
            // a code on appearing (fromProfile) and turns two-factor on when the code matches.
            await Navigation.PushAsync(new VerificationPage(VerificationPage.VerificationType.Sms, false, Phone.FormatDisplay(User.Current.Phone), Phone.FormatValue(User.Current.Phone), fromProfile: true, enableTwoFactor: true));
        }
    }
}
