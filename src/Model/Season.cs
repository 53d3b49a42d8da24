/*
 * Holds a season parsed from JSON and raises PropertyChanged when IsSelected changes, so a bound
 * list can show which season is selected.
 */
using System.Json;
using System.ComponentModel;

namespace CYDEVEX.Model
{
	public class Season : INotifyPropertyChanged
	{
		public int SeasonID { get; set; }
		public string Gender { get; set; }
		public string Description { get; set; }
		bool isSelected;
		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				// Comparing first means no PropertyChanged is raised when the value is set to what
				// it already was.
				if (isSelected != value)
				{
					isSelected = value;
					OnPropertyChanged("IsSelected");
				}
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Shows only Gender; Description is not used here.
		/// </summary>
		public string DisplayText
		{
			get
			{
				 return string.Format("{0}", Gender);
			}
		}

		/// <summary>
		/// Reads season_id, gender and description. Gender is stored as sent and is not normalised.
		/// </summary>
		public static Season Parse(JsonValue json)
		{
			var season = new Season();

			season.SeasonID = (int)json["season_id"];
			season.Gender = (string)json["gender"];
			season.Description = (string)json["description"];

			return season;
		}
	}
}
