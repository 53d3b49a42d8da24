/*
 * Collects card details in a popup, validates them, and runs a two-step purchase: the card is
 * tokenized first, then the ticket is bought with the resulting card ID as its token.
 * PayNow_Clicked builds the card field, and TokenizeCard_Requested sends it.
 * Process_TokenizeCardResponse writes the token and calls PurchaseTicket_Requested, and
 * Process_TicketPurchaseResponse records the ticket and moves to the thank-you page. Each network
 * step shows a wait popup and stops early when the app reports a duplicate.
 */
using System;
using CYDEVEX.Model;
using CYDEVEX.API;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;

namespace CYDEVEX.Page
{
	public partial class CheckoutPage : PopupPage
	{
		/// <summary>
		/// Ticket being bought; its Token is filled in after tokenization, and it is added to the
		/// user's tickets on success.
		/// </summary>
		Ticket ticket;
		/// <summary>
		/// Built by PayNow_Clicked only after validation passes, and read by
		/// TokenizeCard_Requested.
		/// </summary>
		Card card;
        bool seasonEnabled;

		public CheckoutPage (Ticket ticket, CardType cardType, bool seasonEnabled)
		{
			InitializeComponent ();

			this.ticket = ticket;
            this.seasonEnabled = seasonEnabled;

			imgCardType.Source = cardType.IconSource;

			// The frames act as buttons; the handlers ignore their sender and arguments, so null
			// is passed.
			frmPay.GestureRecognizers.Add (new TapGestureRecognizer ((view, obj) => {
				PayNow_Clicked(null, null);
			}));

			frmCancel.GestureRecognizers.Add (new TapGestureRecognizer ((view, obj) => {
				Cancel_Clicked(null, null);
			}));
		}

		protected override bool OnBackgroundClicked()
		{
			// Prevent closing by tapping outside popup region
			return false;
		}

		void Process_TicketPurchaseResponse(WebResponse response)
		{
			if (response.Success) {
				UserTicket.Add (ticket);

				// Do this to refresh main ticket screen
				var main = Application.Current.MainPage as MainPage;

                if (main != null)
				{
					// Each navigation step waits for the previous one and is marshalled back to
					// the main thread, because ContinueWith may run it elsewhere; the popup and
					// then the modal close before the thank-you page is pushed on the detail
					// page's navigation.
					Navigation.PopPopupAsync().ContinueWith(t1 => Device.BeginInvokeOnMainThread(() =>
					{
						Navigation.PopModalAsync().ContinueWith(t2 => Device.BeginInvokeOnMainThread(() =>
						{
							main.Detail.Navigation.PushModalAsync(new TicketThankYouPage(ticket, seasonEnabled).AsNavigationPage());
						}));
					}));
					return;
				}

				// When the main page is not a MainPage, the thank-you page replaces the
				// application's root page instead.
				Navigation.PopPopupAsync().ContinueWith(t1 => Device.BeginInvokeOnMainThread(() =>
				{
					Application.Current.MainPage = new TicketThankYouPage(ticket, seasonEnabled).AsNavigationPage();
				}));
                
			} else {
				DisplayAlert ("Checkout Issue",
					response.FailureDescription,
					"OK");
			}
		}

		async void PurchaseTicket_Requested(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync (new WaitPage("Purchasing Ticket"));

            var response = await WebService.PurchaseTicket (ticket);

			// Check to make sure we made it here only once
			if (App.CurrentApp.DuplicateFound) {
				return;
			}

			await WebService.ListUserTickets ();

			// Check to make sure we made it here only once
			if (App.CurrentApp.DuplicateFound) {
				return;
			}

			await Navigation.PopPopupAsync ();

			Process_TicketPurchaseResponse (response);
		}

		void Process_TokenizeCardResponse(WebResponse response)
		{
			if (response.Success) {
				var card = Card.Parse (response.Json);
				// The card ID, formatted as text, becomes the token that the purchase request
				// carries.
				ticket.Token = string.Format ("{0}", card.CardID);

				PurchaseTicket_Requested (this, EventArgs.Empty);
			} else {
				DisplayAlert ("Checkout Issue",
					response.FailureDescription,
					"OK");
			}
		}

		async void TokenizeCard_Requested(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync (new WaitPage("Authorizing Payment"));

            var response = await WebService.TokenizeCard (card);

			// Check to make sure we made it here only once
			if (App.CurrentApp.DuplicateFound) {
				return;
			}

			await Navigation.PopPopupAsync ();

			Process_TokenizeCardResponse (response);
		}

		void PayNow_Clicked(object sender, EventArgs e)
		{
			string cardName = txtCardName.Text;
			string cardNumber = txtCardNumber.Text;
			string cardZip = txtCardZip.Text;
			string cardCVV = txtCardCVV.Text;

			int expMonth;
			// A failed parse leaves the month at 0, which the range check below rejects.
			int.TryParse (txtCardExpirationMonth.Text, out expMonth);
			int expYear;
			if (int.TryParse (txtCardExpirationYear.Text, out expYear)) {
				// A two-digit year is expected: 27 becomes 2027, while a four-digit entry ends
				// above 2099 and fails the range check; an unparsable year stays 0 and fails too.
				expYear += 2000;
			}

			if (string.IsNullOrEmpty (cardName)) {
				DisplayAlert ("Checkout Issue", "Name is a required field", "OK");
				return;
			}

			if (string.IsNullOrEmpty (cardNumber)) {
				DisplayAlert ("Checkout Issue", "Card number is a required field", "OK");
				return;
			}

			if (string.IsNullOrEmpty (cardZip)) {
				DisplayAlert ("Checkout Issue", "Zip is a required field", "OK");
				return;
			}

			if (expMonth < 1 || expMonth > 12) {
				DisplayAlert ("Checkout Issue", "Expiration month is a required field", "OK");
				return;
			}

			if (expYear < DateTime.Today.Year || expYear > 2099) {
				DisplayAlert ("Checkout Issue", "Expiration year is a required field", "OK");
				return;
			}

			if (string.IsNullOrEmpty (cardCVV)) {
				DisplayAlert ("Checkout Issue", "CVV is a required field", "OK");
				return;
			}

            card = new Card 
			{
                ClientID = ticket.WePayClientID,
				Name = cardName,
                Email = User.Current.Email,
                Number = cardNumber,
				Zip = cardZip,
				Country = "US",
				ExpirationMonth = expMonth,
				ExpirationYear = expYear,
				CVV = cardCVV
			};

			TokenizeCard_Requested (this, EventArgs.Empty);
		}

		void Cancel_Clicked(object sender, EventArgs e)
		{
			Navigation.PopPopupAsync ();
		}

	}
}
