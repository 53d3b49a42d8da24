/*
 * Edits one field of a User in place, chosen by pageType. The constructor stores the target, and
 * InitializePage shows the matching input group, fills it from the user and, for pickers, builds
 * the item list. Each change handler writes straight back into the same User object as the control
 * changes, so there is no separate save or cancel step. When the page disappears, including after
 * Done pops it, the caller's updatedHandler is invoked so it can refresh from the edited user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CYDEVEX.API;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateProfileEditValuePage : ContentPage
    {
        /// <summary>
        /// Selects the single input group that InitializePage reveals, and so which change handlers
        /// receive input.
        /// </summary>
        public enum PrivateProfileEditPageType 
        { 
            Name=0,
            UserName=1,
            Birthdate=2,
            Graduation=3,
            Gender=4,
            Phone=5,
            City=6,
            State=7
        }

        private User user;
        private PrivateProfileEditPageType pageType;
        private PrivateProfileEditPage.ProfileUpdatedEventDelegate updatedHandler;
        private List<int> graduationYears = new List<int>();
        /// <summary>
        /// Backing list for the gender picker. Its order matches the picker items, so a picker
        /// index is also an index into this list.
        /// </summary>
        private List<Gender> genders = new List<Gender>();
        /// <summary>
        /// Plays the same role for the state picker and is refilled from State.ListOfStates when
        /// the page type is State.
        /// </summary>
        private List<State> states = new List<State>();

        public PrivateProfileEditValuePage(PrivateProfileEditPage.ProfileUpdatedEventDelegate updatedHandler, User user, PrivateProfileEditPageType pageType)
        {
            InitializeComponent();

            this.updatedHandler = updatedHandler;
            this.user = user;
            this.pageType = pageType;

            // Runs after the fields are assigned because it reads both user and pageType.
            InitializePage();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Fires on every disappearance, not only on Done, so the handler sees the user as last
            // edited however the page is left.
            if (updatedHandler != null)
            {
                updatedHandler(this, EventArgs.Empty);
            }
        }

        //* Private Methods **************************************************

        #region Private Methods

        private void InitializePage()
        {
            switch (pageType)
            {
                case PrivateProfileEditPageType.Name:
                {
                    Title = "Name";
                    grpName.IsVisible = true;

                    firstName.Text = user.FirstName;
                    lastName.Text = user.LastName;

                    firstName.Focus();

                    break;
                }
                case PrivateProfileEditPageType.UserName:
                {
                    Title = "Username";
                    grpUsername.IsVisible = true;

                    username.Text = user.Email;

                    username.Focus();

                    break;
                }
                case PrivateProfileEditPageType.Birthdate:
                {
                    Title = "Birthdate";
                    grpBirthdate.IsVisible = true;

                    // An empty value leaves the picker's default date. DateTime.Parse here and
                    // ToShortDateString in Birthdate_Changed both follow the current culture.
                    if (!String.IsNullOrEmpty(user.Birthdate))
                    {
                        birthdate.Date = DateTime.Parse(user.Birthdate);
                    }

                    break;
                }
                case PrivateProfileEditPageType.Graduation:
                {
                    Title = "High School Graduation";
                    grpGraduation.IsVisible = true;
                    
                    // Offers 101 years, newest first. For current year Y, the items run from Y + 8
                    // down to Y - 92.
                    int maxYear = DateTime.Now.Year + 8;
                    for (int i=maxYear; i>=(maxYear-100); i--)
                    {
                        graduation.Items.Add(Convert.ToString(i));
                    }

                    if (!String.IsNullOrEmpty(user.Graduation))
                    {
                        // Parsing and then reformatting normalizes the stored text, so "02010"
                        // becomes "2010" before the lookup. A year outside the list gives IndexOf
                        // -1, which leaves the picker unselected.
                        if(Int32.TryParse(user.Graduation, out Int32 intValue))
                        {
                            graduation.SelectedIndex = graduation.Items.IndexOf(Convert.ToString(intValue));
                        }
                    }

                    break;
                }
                case PrivateProfileEditPageType.Gender:
                {
                    Title = "Gender";
                    grpGender.IsVisible = true;

                    genders = new List<Gender>() { new Gender(Gender.Identifier.Male), new Gender(Gender.Identifier.Female) };

                    gender.Items.Clear();

                    foreach (var item in genders)
                    {
                        gender.Items.Add(item.Description);
                    }

                    if (!String.IsNullOrEmpty(user.Gender))
                    {
                        // Only the stored value is upper-cased, so a match depends on each
                        // Gender.Code being upper case.
                        string userGender = user.Gender.ToUpper();

                        Gender g = genders.FirstOrDefault(p => p.Code == userGender);

                        if (g != null)
                        {
                            // FindIndex returns the position of the first Gender with that code.
                            // That is also the picker index, because both lists were filled in the
                            // same order.
                            gender.SelectedIndex = genders.FindIndex(p => p.Code == g.Code);
                        }
                    }

                    break;
                }
                case PrivateProfileEditPageType.Phone:
                {
                    Title = "Mobile Phone";
                    grpPhone.IsVisible = true;

                    // The number is shown in display form, and Phone_TextChanged stores the value
                    // form back.
                    phone.Text = Phone.FormatDisplay(user.Phone);

                    break;
                }
                case PrivateProfileEditPageType.City:
                {
                    Title = "City";
                    grpCity.IsVisible = true;
                    city.Text = user.City;

                    break;
                }
                case PrivateProfileEditPageType.State:
                {
                    Title = "State";
                    grpState.IsVisible = true;

                    states = State.ListOfStates();

                    state.Items.Clear();

                    foreach (var item in states)
                    {
                        state.Items.Add(item.Name);
                    }

                    if (!String.IsNullOrEmpty(user.State))
                    {
                        State s = State.FindByValue(user.State);

                        if (s != null)
                        {
                            // Maps the found State to its position in the list by abbreviation,
                            // since picker indexes follow the order of the states list.
                            state.SelectedIndex = states.FindIndex(p => p.Abbreviation == s.Abbreviation);
                        }
                    }

                    break;
                }            
            }
        }

        #endregion

        //* Event Handlers ***************************************************

        #region Event Handlers

        private async void Done_Clicked(object sender, EventArgs e)
        {
            // Popping triggers OnDisappearing, which reports the edits to the caller.
            await Navigation.PopAsync();
        }

        private void FirstName_TextChanged(object sender, TextChangedEventArgs e)
        {
            user.FirstName = firstName.Text;
        }

        private void LastName_TextChanged(object sender, TextChangedEventArgs e)
        {
            user.LastName = lastName.Text;
        }

        private void Username_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The username entry edits the user's Email property.
            user.Email = username.Text;
        }

        private void Birthdate_Changed(object sender, DateChangedEventArgs e)
        {
            user.Birthdate = birthdate.Date.ToShortDateString();
        }

        private void Graduation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (graduation.SelectedItem != null)
            {
                // SelectedItem is null while nothing is selected. In that case the guard keeps the
                // previous year rather than clearing it.
                user.Graduation = Convert.ToString(graduation.SelectedItem);
            }
        }

        private void Phone_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke stores the value form of the typed text, so user.Phone holds that
            // form rather than what is shown.
            user.Phone = Phone.FormatValue(phone.Text);
        }

        private void City_TextChanged(object sender, TextChangedEventArgs e)
        {
            user.City = city.Text;
        }

        private void Gender_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ElementAtOrDefault returns null for index -1 (nothing selected), so an unselected
            // picker leaves user.Gender unchanged.
            Gender g = genders.ElementAtOrDefault(gender.SelectedIndex);

            if (g != null)
            {
                user.Gender = g.Code;
            }
        }

        private void State_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Uses the same lookup as Gender_SelectedIndexChanged, but the stored value is the
            // state's abbreviation, not the displayed name.
            State s = states.ElementAtOrDefault(state.SelectedIndex);

            if (s != null)
            {
                user.State = s.Abbreviation;
            }
        }

        #endregion
    }
}
