/*
 * Holds the sort choice for a list of event pairings and the colors of its four sort buttons, and
 * tells bindings about changes through INotifyPropertyChanged. Setting Sort raises a Sort change.
 * It then gives the chosen button a white background and text in the current theme's ActionColor,
 * and gives the other three buttons the reverse; each color setter raises its own change. Desc is
 * a plain auto-property. The constructor selects Hole, so App.CurrentApp.Theme must already be
 * usable when an instance is created.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace CYDEVEX.View
{
    public class EventPairingSortBy : INotifyPropertyChanged
    {
        /// <summary>
        /// Numbering starts at 1, so default(SortBy) is 0 and is not a member.
        /// </summary>
        public enum SortBy
        {
            Hole = 1,
            StartTime = 2,
            Thru = 3,
            Pace = 4
        }
        /// <summary>
        /// Backing fields for Sort and the eight button colors; within this class they are written
        /// only by the property setters, so each change raises PropertyChanged.
        /// </summary>
        private SortBy sort;
        private Color btnHoleBackgroundColor;
        private Color btnHoleTextColor;
        private Color btnStartTimeBackgroundColor;
        private Color btnStartTimeTextColor;
        private Color btnThruBackgroundColor;
        private Color btnThruTextColor;
        private Color btnPaceBackgroundColor;
        private Color btnPaceTextColor;
        /// <summary>
        /// The field is stored and Sort is announced before the colors change, so a handler that
        /// reads the button colors during that notification still sees the previous selection's
        /// colors.
        /// </summary>
        public SortBy Sort
        {
            get
            {
                return sort;
            }
            set
            {
                sort = value;
                OnPropertyChanged("Sort");
                // Example: Sort = Thru gives BtnThruBackgroundColor white and BtnThruTextColor
                // ActionColor, while Hole, StartTime and Pace get an ActionColor background with
                // white text. Each branch sets all eight colors, so no button keeps a stale pair.
                switch (sort)
                {
                    case SortBy.Hole:
                        BtnHoleBackgroundColor = Color.White;
                        // ActionColor is read when Sort is set, so a later theme change does not
                        // repaint the buttons until Sort is set again.
                        BtnHoleTextColor = App.CurrentApp.Theme.ActionColor;

                        BtnStartTimeBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnStartTimeTextColor = Color.White;

                        BtnThruBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnThruTextColor = Color.White;

                        BtnPaceBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnPaceTextColor = Color.White;
                        break;
                    case SortBy.StartTime:
                        BtnStartTimeBackgroundColor = Color.White;
                        BtnStartTimeTextColor = App.CurrentApp.Theme.ActionColor;

                        BtnHoleBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnHoleTextColor = Color.White;

                        BtnThruBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnThruTextColor = Color.White;

                        BtnPaceBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnPaceTextColor = Color.White;
                        break;
                    case SortBy.Thru:
                        BtnThruBackgroundColor = Color.White;
                        BtnThruTextColor = App.CurrentApp.Theme.ActionColor;

                        BtnHoleBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnHoleTextColor = Color.White;

                        BtnStartTimeBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnStartTimeTextColor = Color.White;

                        BtnPaceBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnPaceTextColor = Color.White;
                        break;
                    case SortBy.Pace:
                        BtnPaceBackgroundColor = Color.White;
                        BtnPaceTextColor = App.CurrentApp.Theme.ActionColor;

                        BtnHoleBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnHoleTextColor = Color.White;

                        BtnStartTimeBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnStartTimeTextColor = Color.White;

                        BtnThruBackgroundColor = App.CurrentApp.Theme.ActionColor;
                        BtnThruTextColor = Color.White;
                        break;
                    // A value outside the four members, such as 0 or 5 cast to SortBy, sets no
                    // colors and leaves the previous selection's colors in place.
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Each color setter stores its value and raises PropertyChanged under its own name, even
        /// when the value has not changed.
        /// </summary>
        public Color BtnHoleBackgroundColor
        {
            get
            {
                return btnHoleBackgroundColor;
            }
            set
            {
                btnHoleBackgroundColor = value;
                OnPropertyChanged("BtnHoleBackgroundColor");
            }
        }

        public Color BtnHoleTextColor
        {
            get
            {
                return btnHoleTextColor;
            }
            set
            {
                btnHoleTextColor = value;
                OnPropertyChanged("BtnHoleTextColor");
            }
        }

        public Color BtnStartTimeBackgroundColor
        {
            get
            {
                return btnStartTimeBackgroundColor;
            }
            set
            {
                btnStartTimeBackgroundColor = value;
                OnPropertyChanged("BtnStartTimeBackgroundColor");
            }
        }

        public Color BtnStartTimeTextColor
        {
            get
            {
                return btnStartTimeTextColor;
            }
            set
            {
                btnStartTimeTextColor = value;
                OnPropertyChanged("BtnStartTimeTextColor");
            }
        }

        public Color BtnThruBackgroundColor
        {
            get
            {
                return btnThruBackgroundColor;
            }
            set
            {
                btnThruBackgroundColor = value;
                OnPropertyChanged("BtnThruBackgroundColor");
            }
        }

        public Color BtnThruTextColor
        {
            get
            {
                return btnThruTextColor;
            }
            set
            {
                btnThruTextColor = value;
                OnPropertyChanged("BtnThruTextColor");
            }
        }

        public Color BtnPaceBackgroundColor
        {
            get
            {
                return btnPaceBackgroundColor;
            }
            set
            {
                btnPaceBackgroundColor = value;
                OnPropertyChanged("BtnPaceBackgroundColor");
            }
        }

        public Color BtnPaceTextColor
        {
            get
            {
                return btnPaceTextColor;
            }
            set
            {
                btnPaceTextColor = value;
                OnPropertyChanged("BtnPaceTextColor");
            }
        }

        /// <summary>
        /// Raises no PropertyChanged, so a bound view is not told when Desc changes.
        /// </summary>
        public bool Desc { get; set; }

        public EventPairingSortBy()
        {
            // Assigning through the property, not the field, initializes all eight button colors
            // here; setting only the field would leave them unset.
            Sort = SortBy.Hole;
            Desc = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when it has subscribers; property names are passed as string
        /// literals, so renaming a property also means updating its literal.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
