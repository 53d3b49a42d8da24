/*
 * Bindable person record. Setting FirstName, LastName or Email raises PropertyChanged with that
 * property's name, while Title changes silently and FullName is computed on read.
 */
using System.ComponentModel;

namespace CYDEVEX
{
    public class Member : INotifyPropertyChanged
    {
        private string firstName;

        public string Title { get; set; }

        public string FirstName
        {
            get { return firstName; }
            set
            {
                firstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        private string lastName;

        public string LastName
        {
            get { return lastName; }
            set
            {
                lastName = value;
                OnPropertyChanged("LastName");
            }
        }

        private string email;

        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                OnPropertyChanged("Email");
            }
        }

        /// <summary>
        /// Built from both names on each read and raises no event of its own; a null name becomes
        /// empty, so first "Ann" with last null gives "Ann ".
        /// </summary>
        public string FullName
        {
            get
            {
                return $"{FirstName} {LastName}";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing happens when no handler is subscribed.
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
