/*
 * Runs a card checkout for one package. The constructor fills in the package text, the price and
 * the expiry pickers. Typing a card number swaps the issuer logo. Pressing Pay checks the fields
 * and then works through a fixed sequence: request a ticket (only once, then cached), tokenize the
 * card, store the card ID as the ticket token, refresh the user's tickets, and purchase only when
 * no matching ticket is already held. hasRequestedTicket reads UserTicket.Current, so it only sees
 * fresh data after WebService.ListUserTickets has run.
 */
using System;
using System.Collections.Generic;
using CreditCardValidator;
using CYDEVEX.API;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
public partial class SalesExpressCheckoutPage : ContentPage
{
	/// <summary>
	/// Supplies the display text, the ticket request and the fields hasRequestedTicket matches
	/// against.
	/// </summary>
	Package package;
	CardType cardType;
    /// <summary>
    /// Kept across Pay presses, so a retry after a tokenize or purchase failure reuses the same
    /// ticket instead of requesting another.
    /// </summary>
    Ticket ticket;
    Card card;
	/// <summary>
	/// Only passed through unchanged to the thank-you page.
	/// </summary>
	bool seasonEnabled;

	public SalesExpressCheckoutPage(Package package, bool seasonEnabled)
	{
		InitializeComponent();

		this.package = package;
		this.seasonEnabled = seasonEnabled;

		Title = Ticket.TicketTitle(package.PackageID);
        NavigationPage.SetBackButtonTitle(this, string.Empty);

		txtPackageTitle.Text = package.Event != null ? package.Title : package.ExtendedTitle;
	    txtPackageSubtitle.Text = package.Event != null ? package.Subtitle + " " + package.Subsubtitle : package.ExtendedDescription;
	    // A whole price such as 25 is shown with no decimals, while 25.5 gets two. Both use the
	    // current culture's currency format.
	    if (package.Price % 1 == 0)
	    {
	        txtPackagePrice.Text = $"{package.Price:C0}";
	    }
	    else
	    {
	        txtPackagePrice.Text = $"{package.Price:C2}";
	    }

		List<string> monthsList = new List<string>();
		// Months are zero-padded, "01" through "12", and Convert.ToInt32 later turns them back
		// into 1 to 12.
		for (int i = 1; i <= 12; ++i)
		{
			if (i < 10)
			{
				monthsList.Add($"0{i}");
			}
			else
			{
				monthsList.Add($"{i}");
			}
		}

		List<string> yearsList = new List<string>();
		// Offers ten years: the current year and the nine after it.
		for (int i = DateTime.Now.Year; i < DateTime.Now.Year + 10; ++i)
		{
			yearsList.Add($"{i}");
		}

		entryMonth.ItemsSource = monthsList;
		entryYear.ItemsSource = yearsList;

	    lblPayInstructions.Text =
	        "Please press \"Pay Now\" only once. When the payment process is complete you will see a thank you screen. A confirmation email will be sent to " +
	        User.Current.Email;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();

		entryNumber.Focus();
	}

	/// <summary>
	/// The issuer is chosen from the number's prefix whatever its length. Any exception from brand
	/// detection counts as Unknown, which clears the logo.
	/// </summary>
	void entryNumber_TextChanged(object sender, TextChangedEventArgs e)
	{
		string cardNumber = entryNumber.Text;

        if (string.IsNullOrEmpty(cardNumber))
        {
			imgCreditCard.Source = null;
        }

        // Spaces are removed so a grouped entry such as "4111 1111" is classified on its digits
        // alone.
        cardNumber = cardNumber.Trim().Replace(" ", "");

        CreditCardValidator.CardIssuer cardIssuer = CreditCardValidator.CardIssuer.Unknown;
		try
		{
            cardIssuer = cardNumber.CreditCardBrandIgnoreLength();
        }
        catch (Exception)
        {
            cardIssuer = CreditCardValidator.CardIssuer.Unknown;
        }
        
		switch (cardIssuer)
		{
			case CreditCardValidator.CardIssuer.AMEX:
			imgCreditCard.Source = ImageSource.FromFile("cc_amex.png");
			break;
			case CreditCardValidator.CardIssuer.Discover:
			imgCreditCard.Source = ImageSource.FromFile("cc_discover.png"); 
			break;
			case CreditCardValidator.CardIssuer.Mastercard:
			imgCreditCard.Source = ImageSource.FromFile("cc_mastercard.png");
			break;
			case CreditCardValidator.CardIssuer.VISA:
			imgCreditCard.Source = ImageSource.FromFile("cc_visa.png");
			break;
			case CreditCardValidator.CardIssuer.Unknown:
			imgCreditCard.Source = null;	
			break;
		}
	}

	/// <summary>
	/// Fields are checked in order. The first failure shows an alert and returns before any network
	/// call is made.
	/// </summary>
	async void btnPay_Clicked(object sender, EventArgs e)
	{
		string cardNumber = entryNumber.Text?.Trim();
		string cardName = entryName.Text?.Trim();
        string cardExpiryMonth = (string)entryMonth.SelectedItem;
		string cardExpiryYear = (string)entryYear.SelectedItem;
        string cardCvv = entryCVV.Text?.Trim();
        string cardZip = entryZip.Text?.Trim();

		if( string.IsNullOrEmpty(cardNumber) )
		{
			await DisplayAlert("Checkout Issue", "Card number is a required field", "OK");
			return;
		}
		if ( !CreditCardValidator.Luhn.CheckLuhn(cardNumber) )
		{
		    await DisplayAlert("Checkout Issue", "Card number does not appear to be valid", "OK");
		    return;
		}
		if( string.IsNullOrEmpty(cardName) )
		{
			await DisplayAlert("Checkout Issue", "Name is a required field", "OK");
			return;
		}
		if( string.IsNullOrEmpty(cardExpiryMonth) )
		{
			await DisplayAlert("Checkout Issue", "Expiration month is a required field", "OK");
			return;
		}
		if( string.IsNullOrEmpty(cardExpiryYear) )
		{
			await DisplayAlert("Checkout Issue", "Expiration year is a required field", "OK");
			return;
		}
        if (string.IsNullOrEmpty(cardCvv))
        {
            await DisplayAlert("Checkout Issue", "CVV is a required field", "OK");
            return;
        }
        if (string.IsNullOrEmpty(cardZip))
        {
            await DisplayAlert("Checkout Issue", "Zip is a required field", "OK");
            return;
        }


        // Shows a wait popup while the ticket is requested. It is fetched only on the first press
        // that gets this far.
        if ( ticket == null )
        {
			await Navigation.PushPopupAsync(new WaitPage("Requesting ticket"));
			ticket = await WebService.RequestTicket(package);
            await Navigation.PopPopupAsync();
        }


		// The expiry strings come from the picker lists, so the conversions get numeric text.
		card = new Card{ ClientID = ticket.WePayClientID, 
						 Name = cardName,
						 Email = User.Current.Email,
						 Number = cardNumber,
						 Zip = cardZip,
		                 Country = "US",
		                 ExpirationMonth = Convert.ToInt32(cardExpiryMonth), 
						 ExpirationYear = Convert.ToInt32(cardExpiryYear), 
						 CVV = cardCvv
		               };
		await Navigation.PushPopupAsync(new WaitPage("Authorizing Payment"));
        WebResponse tokenizeResponse = await WebService.TokenizeCard(card);
        await Navigation.PopPopupAsync();
        // On success the returned card ID becomes the ticket token that PurchaseTicket sends. On
        // failure the service's description is shown and checkout stops, keeping the cached
        // ticket.
        if (tokenizeResponse.Success)
        {
            Card responseCard = Card.Parse(tokenizeResponse.Json);
            ticket.Token = $"{responseCard.CardID}";
        }
        else
        {
            await DisplayAlert("Checkout Issue", tokenizeResponse.FailureDescription, "OK");
	        return;
        }

		await Navigation.PushPopupAsync(new WaitPage("Purchasing Ticket"));

         // Refreshing first lets a ticket that already exists skip the purchase. In that case
         // purchaseResponse stays null and the flow goes straight to the thank-you page.
         await WebService.ListUserTickets();
         var hasRequestedTicket = this.hasRequestedTicket();

        WebResponse purchaseResponse = null;
        if (!hasRequestedTicket)
        {
            purchaseResponse = await WebService.PurchaseTicket(ticket);
            await WebService.ListUserTickets();
        }
        await Navigation.PopPopupAsync();

        // The list was refreshed after purchasing, so a failed response is ignored if a matching
        // ticket now shows up.
        if (purchaseResponse != null)
        {
            hasRequestedTicket = this.hasRequestedTicket();

            if (!purchaseResponse.Success && !hasRequestedTicket)
            {
                await DisplayAlert("Checkout Issue", purchaseResponse.FailureDescription, "OK");
                return;
            }
        }

		// When the root is MainPage, the thank-you page is pushed modally on its detail
		// navigation. Otherwise it replaces the root page.
		MainPage mainPage = Application.Current.MainPage as MainPage;
        if (mainPage != null)
        {
			Device.BeginInvokeOnMainThread(() => {
				mainPage.Detail.Navigation.PushModalAsync(new TicketThankYouPage(ticket, seasonEnabled).AsNavigationPage());
			});
        }
        else
        {
			Device.BeginInvokeOnMainThread(() => {
				Application.Current.MainPage = new TicketThankYouPage(ticket, seasonEnabled).AsNavigationPage();
			});
		}
	}

    /// <summary>
    /// Package IDs 2 and 3 match on league ID, ticket type and taxonomy. ID 1 matches on event ID
    /// only. Any other ID returns false. The whole list is scanned without stopping early.
    /// </summary>
    bool hasRequestedTicket()
    {
        bool hasTicket = false;
        //get league tickets
        if (package.PackageID == 2 || package.PackageID == 3)
        {
            if (package.League != null)
            {
                foreach (UserTicket userTicket in UserTicket.Current)
                {
                    if (userTicket.TicketForID == package.League.LeagueID &&
                        userTicket.TypeID == package.PackageID &&
                        userTicket.TaxonomyId == package.TaxonomyId)
                    {
                        hasTicket = true;
                    }
                }
            }
        }

        //get event tickets
        if (package.PackageID == 1 && package.Event != null)
        {
            foreach (UserTicket userTicket in UserTicket.Current)
            {
                // EventID is converted to int for the comparison, and the ticket type is not
                // checked here.
                if (userTicket.TicketForID == Convert.ToInt32(package.Event.EventID))
                {
                    hasTicket = true;
                }
            }
        }

        return hasTicket;
    }       
	}
}
