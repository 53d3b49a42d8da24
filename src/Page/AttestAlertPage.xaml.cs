/*
 * A popup dialog with a title, a detail text and up to three buttons, which reports the pressed
 * button as 1, 2 or 3 through the callback given to the constructor. The page never closes itself,
 * so the callback's owner has to pop it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using CYDEVEX.Model;
using CYDEVEX.API;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttestAlertPage : PopupPage
    {
        public delegate void AttestAlertPageDelegate(int buttonClicked);
        /// <summary>
        /// Set only by the full constructor and null-checked before each call, so a page built
        /// without a callback just disables its buttons when one is tapped.
        /// </summary>
        AttestAlertPageDelegate attestDelegate;

        public event AttestAlertPageDelegate ButtonClicked;
        
        private string title = "";
		private string description = "";
		private string btn1Text = "";
		private string btn2Text = "";
		private string btn3Text = "";

		public AttestAlertPage ()
		{
            this.InitializeComponent ();
		}

		public AttestAlertPage (AttestAlertPageDelegate attestDelegate, string title, string description, string btn1Text = "", string btn2Text = "", string btn3Text = "")
		{
			this.InitializeComponent ();

			this.attestDelegate = attestDelegate;

			this.title = title;
			this.description = description;
            this.btn1Text = btn1Text;
			this.btn2Text = btn2Text;
			this.btn3Text = btn3Text;

			this.txtTitle.Text = this.title;
			this.txtDetail.Text = this.description;

			this.btn1.Text = this.btn1Text;
			this.btn2.Text = this.btn2Text;
			this.btn3.Text = this.btn3Text;

			// A button whose text is null or empty is hidden, so passing only btn1Text gives a
			// single-button dialog.
			if (String.IsNullOrEmpty(this.btn1Text)) {
				this.btn1.IsVisible = false;
			}

			if (String.IsNullOrEmpty(this.btn2Text)) {
				this.btn2.IsVisible = false;
			}

			if (String.IsNullOrEmpty(this.btn3Text)) {
				this.btn3.IsVisible = false;
			}
		}

		/// <summary>
		/// Returning false keeps the popup open when the area outside it is tapped.
		/// </summary>
		protected override bool OnBackgroundClicked()
		{
            return false;
		}

        protected override bool OnBackButtonPressed()
        {
            return false;
        }

		private void btn1_Clicked(object sender, EventArgs e)
		{
            // All three buttons are disabled before the callback runs, so a second tap cannot
            // report again; nothing in this class enables them again.
            btn1.IsEnabled = false;
            btn2.IsEnabled = false;
            btn3.IsEnabled = false;

            if (attestDelegate != null) {
                this.attestDelegate(1);
			}
		}

		private void btn2_Clicked(object sender, EventArgs e)
		{
            btn1.IsEnabled = false;
            btn2.IsEnabled = false;
            btn3.IsEnabled = false;

			if (attestDelegate != null) {
                this.attestDelegate(2);
			}
		}

		private void btn3_Clicked(object sender, EventArgs e)
		{
            btn1.IsEnabled = false;
            btn2.IsEnabled = false;
            btn3.IsEnabled = false;

			if (attestDelegate != null) {
                this.attestDelegate(3);
			}
		}
	}
}
