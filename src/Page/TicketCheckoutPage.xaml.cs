/*
 * Shows a package's name, subtitle and price with a fixed list of four card types. Choosing a card
 * type stores it and requests a ticket for the package. On success it opens the checkout popup
 * with that ticket and card type.
 */
using System;
using System.Collections.Generic;

using CYDEVEX.Model;
using CYDEVEX.API;

using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;

namespace CYDEVEX.Page
{
	public partial class TicketCheckoutPage : ContentPage
	{
        Package package;
		CardType cardType;
        bool seasonEnabled;

		public TicketCheckoutPage (Package package, bool seasonEnabled)
		{
			InitializeComponent ();

			this.package = package;
            this.seasonEnabled = seasonEnabled;

			Title = Ticket.TicketTitle (this.package.PackageID);

			NavigationPage.SetBackButtonTitle (this, string.Empty);

			txtPackageTitle.Text = package.Name;
			txtPackageSubtitle.Text = package.Subtitle;
			// Whole prices drop the cents: 25.00 shows as currency with no decimals and 25.50 with
			// two; the symbol follows the current culture.
			if (package.Price % Decimal.One == Decimal.Zero)
			{
				txtPackagePrice.Text = string.Format("{0:C0}", package.Price);
			}
			else
			{
				txtPackagePrice.Text = string.Format("{0:C2}", package.Price);
			}

			lstCardTypes.ItemsSource = new List<CardType> () {
				new CardType() {
					Title = "American Express",
					IconSource = "cc_amex.png"
				},
				new CardType () {
                    Title = "Discover Card",
                    IconSource = "cc_discover.png"
                },
                new CardType () {
                    Title = "MasterCard",
                    IconSource = "cc_mastercard.png"
                },
                new CardType() {
                    Title = "Visa",
                    IconSource = "cc_visa.png"
                }
			};
		}

		void Process_TicketResponse(Ticket response)
		{
			if (response != null) {
				// Reads the cardType field, which CardType_Selected set before the request
				// started.
				Navigation.PushPopupAsync (new CheckoutPage (response, this.cardType, seasonEnabled), true);
			} else {
				DisplayAlert ("Checkout Issue",
					"Unable to request ticket",
					"OK");
			}
		}

		async void Ticket_Requested(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync (new WaitPage("Requesting ticket"));

			var response = await WebService.RequestTicket (package);

			// Check to make sure we made it here only once
			if (App.CurrentApp.DuplicateFound) {
				return;
			}

			await Navigation.PopPopupAsync ();

			Process_TicketResponse (response);
		}

		void CardType_Selected(object sender, EventArgs e)
		{
			var cardType = lstCardTypes.SelectedItem as CardType;

			if (cardType != null) {
				this.cardType = cardType;

				Ticket_Requested (this, EventArgs.Empty);

				// Clearing the selection lets the same card type be chosen again.
				lstCardTypes.SelectedItem = null;
			}
		}

	}
}
