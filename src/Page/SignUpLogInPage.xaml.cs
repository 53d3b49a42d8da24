/*
 * Collects an email and password for a new account, checks that the email is not already
 * registered, and starts email verification. Next validates the fields and stores them on the
 * user. The existence check then either offers a move to login or sends a verification email.
 * After a successful send, the user becomes User.Current and VerificationPage opens.
 */
using CYDEVEX.API;
using CYDEVEX.Extensions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CYDEVEX.Page
{
	public partial class SignUpLogInPage : ContentPage
	{
		private Model.User user;

		public SignUpLogInPage()
		{
			InitializeComponent();

			this.user = new Model.User();

			NavigationPage.SetBackButtonTitle(this, string.Empty);
		}

		private async Task ProcessUserExistsResponse(bool exists)
		{
			if (exists)
			{
				// DisplayAlert with two buttons yields true for the accept button, here "Log In";
				// "Try Again" just closes the alert and leaves the fields for editing.
				await this.DisplayAlert("Email already Registered", "The email you entered is associated with another account. Please choose Try Again and enter an email not registered to an existing account or choose Log In to login to a registered account.", "Log In", "Try Again").ContinueWith(task =>
				{
					if (task.Result == true)
					{
						// The continuation may run off the UI thread, so the push is posted back
						// to it.
						Device.BeginInvokeOnMainThread(
							() =>
							{
								this.Navigation.PushAsync(new LogInPage());
							});
					}
				});
			}
			else
			{
                await Navigation.PushPopupAsync(new WaitPage("Sending Verification Email"), true);
                bool success = await API.WebService.SendUserEmailVerificationAppCreation(this.user.Email);
                await Navigation.PopPopupAsync(true);
                if (success)
                {
                    // User.Current is set only after the verification email is sent, and later
                    // sign-up pages read the user's last name from it.
                    Model.User.Current = this.user;
                    await this.Navigation.PushAsync(new VerificationPage(VerificationPage.VerificationType.Email, true, "", "", false, false, false, false, false));
                }
			}
		}

		private async Task UserExists_Requested(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync(new WaitPage("Checking login"), true);
			bool response = await API.WebService.UserExists(this.user);
			// The wait popup is closed and nothing more runs when DuplicateFound is set.
			if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(true); return; }
			await Navigation.PopPopupAsync(true);
			await this.ProcessUserExistsResponse(response);
		}

		private void Next_Clicked(object sender, EventArgs e)
		{
			string email = this.txtEmail.Text;
			string password = this.txtPass.Text;

			// The checks run in order and stop at the first failure: empty email, then email
			// format, then empty password.
			if (string.IsNullOrEmpty(email))
			{
				DisplayAlert("Signup Issue", "Email is required. Please enter an email and try again.", "OK");
				return;
			}

			if (!email.IsEmailAddress())
			{
				DisplayAlert("Signup Issue", string.Format("{0} does not appear to be a valid email address. Please enter a valid email address and try again.", email), "OK");
				return;
			}

			if (string.IsNullOrEmpty(password))
			{
				DisplayAlert("Signup Issue", "Password is required. Please enter a password and try again.", "OK");
				return;
			}

			this.user.Email = email;
			this.user.Password = password;

			// The returned task is not awaited, so Next_Clicked ends while the check is still
			// running.
			this.UserExists_Requested(this, EventArgs.Empty);
		}
	}
}
