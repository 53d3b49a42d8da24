/*
 * Shows the user's profile fields as read-only rows and lets each one be edited, all against one
 * User object held for the page's lifetime. Tapping a row pushes an edit page for that field and
 * hands it ProfileUpdatedEventHandler, which redraws every row and sets shouldSave. Picking a new
 * photo raises ProfileUpdatedEvent, which reaches the same handler. Save, Cancel and the
 * two-factor row send the object to WebService.UpdateProfile; an empty result counts as success
 * and is followed by reloading the user info. The page closes itself with PopModalAsync, so it is
 * expected to be shown modally.
 */
namespace CYDEVEX.Page
{
    using System;
    using CYDEVEX.API;
    using CYDEVEX.Model;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using Refractored.XamForms.PullToRefresh;
    using Rg.Plugins.Popup.Extensions;
    using Xamarin.Forms;
    using Xamarin.Essentials;
    using Xamarin.Forms.Xaml;

    public partial class PrivateProfileEditPage : ContentPage
    {
        /// <summary>
        /// The profile being edited; the same object is passed to every value edit page, and
        /// InitializeProfile reads it again after each update.
        /// </summary>
        private User user;

        private bool requestedTwoFactor = false;

        /// <summary>
        /// Set by ProfileUpdatedEventHandler after any change and cleared only after a successful
        /// upload from Save or Cancel; while it is true, Cancel and the two-factor row upload the
        /// profile instead of just leaving.
        /// </summary>
        private bool shouldSave = false;

        public delegate void ProfileUpdatedEventDelegate(object sender, EventArgs e);

        public event ProfileUpdatedEventDelegate ProfileUpdatedEvent;

        public PrivateProfileEditPage(User user)
        {
            // The user must be assigned and InitializeComponent must run before InitializeProfile,
            // because that method reads the user and writes to the named controls; a null user
            // would throw there.
            this.user = user;
            this.InitializeComponent();
            this.InitializeProfile();

            // Subscribing the page's own handler lets ProfileImage_Tapped report a new photo
            // through the same refresh-and-mark path that the edit pages use.
            this.ProfileUpdatedEvent += this.ProfileUpdatedEventHandler;
        }

        /// <summary>
        /// Each field switches between an empty placeholder group and a value group. Both groups
        /// are set on every run, so the method can be called again after any edit and a field that
        /// went from filled to empty is shown correctly.
        /// </summary>
        private void InitializeProfile()
        {
            // Set Profile Image
            if (!string.IsNullOrEmpty(this.user.ProfileImageBase64))
            {
                // A base64 image takes priority over the server URL, so a photo picked in
                // ProfileImage_Tapped shows before it is saved. The stream factory decodes the
                // string again each time the image source asks for a stream.
                this.imgProfile.Source = ImageSource.FromStream(() =>
                {
                    return new System.IO.MemoryStream(Convert.FromBase64String(this.user.ProfileImageBase64));
                });

                this.imgProfile.IsVisible = true;
                this.emptyProfileImage.IsVisible = false;
            }
            else if (!string.IsNullOrEmpty(this.user.ProfileImageUrl))
            {
                this.imgProfile.Source = this.user.ProfileImageUrl;
                this.imgProfile.IsVisible = true;
                this.emptyProfileImage.IsVisible = false;
            }
            else
            {
                this.imgProfile.IsVisible = false;
                this.emptyProfileImage.IsVisible = true;
            }

            // Set Name
            if (!string.IsNullOrEmpty(this.user.FirstName) || !string.IsNullOrEmpty(this.user.LastName))
            {
                this.grpNameEmpty.IsVisible = false;
                this.grpNameValue.IsVisible = true;
                this.txtName.Text = this.user.FirstName + " " + this.user.LastName;
            }
            else
            {
                this.grpNameEmpty.IsVisible = true;
                this.grpNameValue.IsVisible = false;
            }

            // Set Username
            if (!string.IsNullOrEmpty(this.user.Email))
            {
                this.grpUserNameEmpty.IsVisible = false;
                this.grpUserNameValue.IsVisible = true;
                // The username row displays the email address.
                this.txtUserName.Text = this.user.Email;
            }
            else
            {
                this.grpUserNameEmpty.IsVisible = true;
                this.grpUserNameValue.IsVisible = false;
            }

            // Set Birthdate
            if (!string.IsNullOrEmpty(this.user.Birthdate))
            {
                this.grpBirthdateEmpty.IsVisible = false;
                this.grpBirthdateValue.IsVisible = true;
                this.txtBirthdate.Text = this.user.Birthdate;
            }
            else
            {
                this.grpBirthdateEmpty.IsVisible = true;
                this.grpBirthdateValue.IsVisible = false;
            }

            // Set Graduation
            if (!string.IsNullOrEmpty(this.user.Graduation))
            {
                this.grpGraduationEmpty.IsVisible = false;
                this.grpGraduationValue.IsVisible = true;
                this.txtGraduation.Text = this.user.Graduation;
            }
            else
            {
                this.grpGraduationEmpty.IsVisible = true;
                this.grpGraduationValue.IsVisible = false;
            }

            // Set Gender
            if (!string.IsNullOrEmpty(this.user.Gender))
            {
                this.grpGenderEmpty.IsVisible = false;
                this.grpGenderValue.IsVisible = true;
                // The stored gender value is shown through Model.Gender.GetDescription rather than
                // as the raw value.
                this.txtGender.Text = Model.Gender.GetDescription(user.Gender);
            }
            else
            {
                this.grpGenderEmpty.IsVisible = true;
                this.grpGenderValue.IsVisible = false;
            }

            // Set Phone
            if (!string.IsNullOrEmpty(this.user.Phone))
            {
                this.grpPhoneEmpty.IsVisible = false;
                this.grpPhoneValue.IsVisible = true;
                // The stored phone is formatted for display only; user.Phone itself is left
                // unchanged.
                this.txtPhone.Text = Phone.FormatDisplay(this.user.Phone);
            }
            else
            {
                this.grpPhoneEmpty.IsVisible = true;
                this.grpPhoneValue.IsVisible = false;
            }

            // Set City
            if (!string.IsNullOrEmpty(this.user.City))
            {
                this.grpCityEmpty.IsVisible = false;
                this.grpCityValue.IsVisible = true;
                this.txtCity.Text = this.user.City;
            }
            else
            {
                this.grpCityEmpty.IsVisible = true;
                this.grpCityValue.IsVisible = false;
            }

            // Set State
            if (!string.IsNullOrEmpty(this.user.State))
            {
                this.grpStateEmpty.IsVisible = false;
                this.grpStateValue.IsVisible = true;
                // The stored state value is turned into a display name through State.FindName.
                this.txtState.Text = State.FindName(this.user.State);
            }
            else
            {
                this.grpStateEmpty.IsVisible = true;
                this.grpStateValue.IsVisible = false;
            }
        }

        protected async void GroupNameTapped(object sender, EventArgs args)
        {
            // Passing the handler delegate lets the edit page call back here after it changes
            // user, which redraws this page and marks it for saving; the other field rows below
            // follow the same pattern.
            await this.Navigation.PushAsync(new PrivateProfileEditValuePage(this.ProfileUpdatedEventHandler, this.user, PrivateProfileEditValuePage.PrivateProfileEditPageType.Name));
        }

        protected async void UserNameTapped(object sender, EventArgs args)
        {
            await this.Navigation.PushAsync(new PrivateProfileEditValuePage(this.ProfileUpdatedEventHandler, this.user, PrivateProfileEditValuePage.PrivateProfileEditPageType.UserName));
        }

        protected async void BirthdateTapped(object sender, EventArgs args)
        {
            await this.Navigation.PushAsync(new PrivateProfileEditValuePage(this.ProfileUpdatedEventHandler, this.user, PrivateProfileEditValuePage.PrivateProfileEditPageType.Birthdate));
        }

        protected async void GraduationYearTapped(object sender, EventArgs args)
        {
            await this.Navigation.PushAsync(new PrivateProfileEditValuePage(this.ProfileUpdatedEventHandler, this.user, PrivateProfileEditValuePage.PrivateProfileEditPageType.Graduation));
        }

        protected async void GenderTapped(object sender, EventArgs args)
        {
            await this.Navigation.PushAsync(new PrivateProfileEditValuePage(this.ProfileUpdatedEventHandler, this.user, PrivateProfileEditValuePage.PrivateProfileEditPageType.Gender));
        }

        protected async void PhoneTapped(object sender, EventArgs args)
        {
            await this.Navigation.PushAsync(new PrivateProfileEditValuePage(this.ProfileUpdatedEventHandler, this.user, PrivateProfileEditValuePage.PrivateProfileEditPageType.Phone));
        }

        protected async void CityTapped(object sender, EventArgs args)
        {
            await this.Navigation.PushAsync(new PrivateProfileEditValuePage(this.ProfileUpdatedEventHandler, this.user, PrivateProfileEditValuePage.PrivateProfileEditPageType.City));
        }

        protected async void StateTapped(object sender, EventArgs args)
        {
            await this.Navigation.PushAsync(new PrivateProfileEditValuePage(this.ProfileUpdatedEventHandler, this.user, PrivateProfileEditValuePage.PrivateProfileEditPageType.State));
        }

        protected async void PasswordTapped(object sender, EventArgs args)
        {
            // Password changes go through their own page and touch neither user nor shouldSave.
            await this.Navigation.PushAsync(new PrivateProfileEditVerifyPasswordPage());
        }

        protected async void TwoFactorAuthenticationTapped(object sender, EventArgs args)
        {
            // Two-factor setup needs a valid phone, so a missing or invalid one sends the user to
            // the phone editor instead. The two-factor page is not opened on this tap, even after
            // a phone is entered.
            if (!Phone.IsValid(this.user.Phone))
            {
                await DisplayAlert(string.Empty, "Please enter a mobile phone before continuing", "OK");
                await this.Navigation.PushAsync(new PrivateProfileEditValuePage(this.ProfileUpdatedEventHandler, this.user, PrivateProfileEditValuePage.PrivateProfileEditPageType.Phone));
                return;
            }

            // Pending edits, including a phone just entered, are uploaded before the two-factor
            // page opens.
            if (this.shouldSave)
            {
                await this.Navigation.PushPopupAsync(new WaitPage("Updating Profile"));
                // An empty result means success, and only then is the user info reloaded from the
                // server; an error is shown and the two-factor screens stay closed.
                string strResult = await WebService.UpdateProfile(this.user);
                if (string.IsNullOrEmpty(strResult))
                {
                    await WebService.GetUserInfo(App.CurrentApp.Theme.League);
                }
                // The wait popup is removed on both outcomes before the result is acted on.
                await this.Navigation.PopPopupAsync();
                if (!string.IsNullOrEmpty(strResult))
                {
                    await DisplayAlert("Error", strResult, "OK");
                    return;
                }
            }

            await this.Navigation.PushAsync(new PrivateProfileEditTwoFactorOverview());
        }

        protected async void PrivacyTapped(object sender, EventArgs args)
        {
            // Both legal links open the in-app web page with a fixed address and title.
            var websiteUrl = "https://company.example/privacy-policy/policy";
            var websiteTitle = "Privacy Policy";
            await this.Navigation.PushAsync(new PrivateProfileEditWebPage(websiteUrl, websiteTitle));
        }

        protected async void TermsTapped(object sender, EventArgs args)
        {
            var websiteUrl = "https://company.example/terms-of-use/terms";
            var websiteTitle = "Terms of Service";
            await this.Navigation.PushAsync(new PrivateProfileEditWebPage(websiteUrl, websiteTitle));
        }

        /// <summary>
        /// Shared callback for the edit pages and the photo picker. It redraws every row from user
        /// and marks the page as having changes to upload.
        /// </summary>
        private void ProfileUpdatedEventHandler(object sender, EventArgs e)
        {
            this.InitializeProfile();
            this.shouldSave = true;
        }

        #region ToolBarEvents

        /// <summary>
        /// When shouldSave is set, Cancel validates and uploads the pending changes and closes the
        /// modal only if the upload succeeds. When nothing is pending, it closes at once.
        /// </summary>
        private async void BtnCancel_Clicked(object sender, EventArgs e)
        {
            if (this.shouldSave)
            {
                // An empty phone is allowed; only a non-empty phone that fails Phone.IsValid stops
                // the upload and opens the phone editor.
                if (!string.IsNullOrEmpty(this.user.Phone) && !Phone.IsValid(this.user.Phone))
                {
                    await DisplayAlert(string.Empty, "Please enter a valid mobile number.", "OK");
                    await this.Navigation.PushAsync(new PrivateProfileEditValuePage(this.ProfileUpdatedEventHandler, this.user, PrivateProfileEditValuePage.PrivateProfileEditPageType.Phone));
                    return;
                }

                await this.Navigation.PushPopupAsync(new WaitPage("Updating Profile"));
                string strResult = await WebService.UpdateProfile(this.user);
                if (string.IsNullOrEmpty(strResult))
                {
                    await WebService.GetUserInfo(App.CurrentApp.Theme.League);
                }

                // pop the Popup
                await this.Navigation.PopPopupAsync();

                // On error the page stays open and shouldSave stays true, so the next Cancel or
                // Save tries the upload again.
                if (!string.IsNullOrEmpty(strResult))
                {
                    await DisplayAlert("Error", strResult, "OK");
                }
                else
                {
                    this.shouldSave = false;
                    await this.Navigation.PopModalAsync();
                }
            }
            else
            {
                await this.Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Reads a library photo into user as base64 and raises ProfileUpdatedEvent; nothing is
        /// uploaded until Save, Cancel or the two-factor row does it.
        /// </summary>
        private async void ProfileImage_Tapped(object sender, EventArgs e)
        {
            // The media plugin is initialised before its pick support is checked.
            await CrossMedia.Current.Initialize();
            // The photos permission is requested on every tap; any status other than Granted shows
            // the settings hint.
            PermissionStatus status = await Permissions.RequestAsync<Permissions.Photos>();

            if (status == PermissionStatus.Granted)
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Photo Settings", "You devices does not support picking photos.", "OK");
                    return;
                }

                // The picker is given compression quality 80; a cancelled pick returns null and
                // leaves the profile unchanged.
                using var imageFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                {
                    ModalPresentationStyle = MediaPickerModalPresentationStyle.OverFullScreen,
                    CompressionQuality = 80
                });

                if (imageFile != null)
                {
                    using System.IO.Stream stream = imageFile.GetStream();
                    byte[] bytes = new byte[stream.Length];
                    stream.Read(bytes, 0, (int)stream.Length);
                    // Once this base64 value is set, InitializeProfile prefers it over
                    // ProfileImageUrl on the next refresh.
                    this.user.ProfileImageBase64 = System.Convert.ToBase64String(bytes);
                    this.ProfileUpdatedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                await DisplayAlert("Photo Settings", "You will need to grant access to photos in your device settings.", "OK");
            }
        }

        /// <summary>
        /// Save always uploads, even with no pending changes, and shows a success alert before
        /// closing the modal.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.user.Phone) && !Phone.IsValid(this.user.Phone))
            {
                await DisplayAlert(string.Empty, "Please enter a valid mobile number.", "OK");
                await this.Navigation.PushAsync(new PrivateProfileEditValuePage(this.ProfileUpdatedEventHandler, this.user, PrivateProfileEditValuePage.PrivateProfileEditPageType.Phone));
                return;
            }

            await this.Navigation.PushPopupAsync(new WaitPage("Updating Profile"));
            string strResult = await WebService.UpdateProfile(this.user);

            // User info is reloaded only when UpdateProfile returns an empty string, which is
            // treated as success.
            if (string.IsNullOrEmpty(strResult))
            {
                await WebService.GetUserInfo(App.CurrentApp.Theme.League);
            }

            // pop the Popup
            await this.Navigation.PopPopupAsync();

            if (!string.IsNullOrEmpty(strResult))
            {
                await DisplayAlert("Error", strResult, "OK");
            }
            else
            {
                await DisplayAlert("Profile Update", "You have successfully updated your profile", "OK");
                // shouldSave is cleared before the modal closes so that no pending-change state is
                // left behind on this page.
                this.shouldSave = false;
                await this.Navigation.PopModalAsync();
            }
        }

        #endregion
    }
}
