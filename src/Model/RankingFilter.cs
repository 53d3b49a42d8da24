using System.Collections.Generic;
using System.Json;

namespace CYDEVEX.Model
{
	/// <summary>
	/// The filters of the rankings service: "filters" is a list of {name, key, values}, each value
	/// {display, value, is_default}. FilterDefaults maps each filter's key to its default value and
	/// is what the rankings request sends.
	/// </summary>
	public class RankingFilter
	{
		public List<RankingFilterItem> Items { get; set; } = new List<RankingFilterItem>();
		public Dictionary<string, string> FilterDefaults { get; set; } = new Dictionary<string, string>();

		public static RankingFilter Parse(JsonValue json)
		{
			var filter = new RankingFilter();
			var filters = json["filters"];

			for (int x = 0; x < filters.Count; x++)
			{
				var item = RankingFilterItem.Parse(filters[x]);
				filter.Items.Add(item);

				var defaultValue = item.Items.Find(v => v.IsDefault);
				if (defaultValue != null)
					filter.FilterDefaults[item.Key] = defaultValue.Value;
			}

			return filter;
		}
	}

	public class RankingFilterItem
	{
		public string Name { get; set; }
		public string Key { get; set; }
		public List<RankingFilterValue> Items { get; set; } = new List<RankingFilterValue>();

		public static RankingFilterItem Parse(JsonValue json)
		{
			var item = new RankingFilterItem
			{
				Name = (string)json["name"],
				Key = (string)json["key"]
			};

			var values = json["values"];
			for (int x = 0; x < values.Count; x++)
			{
				item.Items.Add(RankingFilterValue.Parse(values[x]));
			}

			return item;
		}
	}

	public class RankingFilterValue
	{
		public string DisplayValue { get; set; }
		public string Value { get; set; }
		public bool IsDefault { get; set; }

		public static RankingFilterValue Parse(JsonValue json)
		{
			return new RankingFilterValue
			{
				DisplayValue = (string)json["display"],
				Value = (string)json["value"],
				IsDefault = (bool)json["is_default"]
			};
		}
	}
}
