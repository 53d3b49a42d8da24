/*
 * Selectable filter option for bound lists, parsed from JSON. Setting Selected also raises change
 * events for DisplayColor and ImageSource. Setting Disabled raises DisplayColor and, when true,
 * clears Selected. ParseList reads the array stored under a given key and turns each entry into an
 * option through Parse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Json;
using CYDEVEX;
using CYDEVEX.Images;
using Xamarin.Forms;

namespace CYDEVEX
{
    public class RankingOption : INotifyPropertyChanged
    {
        private string _display = "";
        private string _value = "";
        private bool _selected = false;
        private bool _disabled = false;
        private ImageSource checkedImage;
        private ImageSource notCheckedImage;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each construction draws the "checkmark" and "empty" SVGs through ImageManager, so its
        /// SVG location and scale need to be set first.
        /// </summary>
        public RankingOption()
        {
            checkedImage = ImageManager.Instance.CreateImageSource("checkmark", 100, 100);
            notCheckedImage = ImageManager.Instance.CreateImageSource("empty", 100, 100);
        }

        public string Display
        {
            set { _display = value; OnPropertyChanged("Display"); }
            get { return _display; }
        }

        public string Value
        {
            set
            {
                _value = value; OnPropertyChanged("Value");
            }
            get { return _value; }
        }

        public bool Selected
        {
            // The extra events keep bindings to the computed DisplayColor and ImageSource current
            // when selection flips.
            set { _selected = value; OnPropertyChanged("Selected"); OnPropertyChanged("DisplayColor"); OnPropertyChanged("ImageSource"); }
            get
            {
                return _selected;
            }
        }
        /// <summary>
        /// Each read draws a new 100×100 image through ImageManager, choosing the checkmark or the
        /// empty image from Selected.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                if (Selected)
                {
                    return ImageManager.Instance.CreateImageSource("checkmark", 100, 100);
                } else
                {
                    return ImageManager.Instance.CreateImageSource("empty", 100, 100);
                }
            }
        }

        public bool Disabled
        {
            get
            {
                return _disabled;
            }
            set
            {
                _disabled = value;
                // Disabling clears Selected through its setter, which raises the selection events;
                // enabling again leaves Selected false.
                if (_disabled == true)
                {
                    Selected = false;
                }
                OnPropertyChanged("Disabled");
                OnPropertyChanged("DisplayColor");
            }
        }

        /// <summary>
        /// Disabled takes priority over selected: grey when disabled, the theme action colour when
        /// selected, otherwise the platform default.
        /// </summary>
        public Color DisplayColor
        {
            get
            {
                if (_disabled)
                {
                    return Color.FromHex ("#AAAAAA");
                }
                if (_selected)
                {
                    return App.CurrentApp.Theme.ActionColor;
                }
                return Color.Default;
            }

        }


        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public static RankingOption Parse(JsonValue json)
        {
            RankingOption option = new RankingOption();
            option.Selected = (bool)json["selected"];

            // Same string-or-other rule as Ranking.Parse: strings are cast to avoid quoted
            // ToString output, and a number such as 10 becomes "10".
            if (json["display"].JsonType == JsonType.String)
            {
                option.Display = (string)json["display"];
            }
            else
            {
                option.Display = json["display"].ToString();
            }
            if (json["value"].JsonType == JsonType.String)
            {
                option.Value = (string)json["value"];
            }
            else
            {
                option.Value = json["value"].ToString();
            }

            return option;
        }

        public static List<RankingOption> ParseList(string optionName, JsonValue json)
        {
            List<RankingOption> list = new List<RankingOption>();
            // An empty container returns an empty list before the key lookup; a named entry that
            // is null also yields an empty list.
            if (json.Count == 0) { return list; }

            JsonValue options = json[optionName];

            if (options != null)
            {
                for (int x = 0; x < options.Count; x++)
                {
                    RankingOption option = RankingOption.Parse(options[x]);
                    list.Add(option);
                }
            }
            return list;
        }
    }
}
