// Stand-in for System.Json (Mono's JsonValue/JsonObject/JsonArray/JsonPrimitive); parsing is handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace System.Json
{
	public enum JsonType { String, Number, Object, Array, Boolean }

	public abstract class JsonValue : IEnumerable
	{
		public abstract JsonType JsonType { get; }

		public virtual int Count => throw new InvalidOperationException();
		public virtual JsonValue this[string key] { get => throw new InvalidOperationException(); set => throw new InvalidOperationException(); }
		public virtual JsonValue this[int index] { get => throw new InvalidOperationException(); set => throw new InvalidOperationException(); }
		public virtual bool ContainsKey(string key) => throw new InvalidOperationException();

		// Mono enumerates arrays as JsonValue; an object gives key/value pairs, which no JsonValue loop can take.
		public virtual IEnumerator<JsonValue> GetEnumerator() => throw new InvalidOperationException();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public static JsonValue Parse(string jsonString)
		{
			using (var doc = JsonDocument.Parse(jsonString))
				return From(doc.RootElement);
		}

		static JsonValue From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return new JsonObject(e.EnumerateObject().Select(p => new KeyValuePair<string, JsonValue>(p.Name, From(p.Value))));
				case JsonValueKind.Array: return new JsonArray(e.EnumerateArray().Select(From));
				case JsonValueKind.String: return new JsonPrimitive(e.GetString());
				case JsonValueKind.Number: return e.TryGetInt64(out var l) ? new JsonPrimitive(l) : e.TryGetDecimal(out var m) ? new JsonPrimitive(m) : new JsonPrimitive(e.GetDouble());
				case JsonValueKind.True: return new JsonPrimitive(true);
				case JsonValueKind.False: return new JsonPrimitive(false);
				default: return null;
			}
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			Save(sb);
			return sb.ToString();
		}

		internal abstract void Save(StringBuilder sb);

		internal static void Save(StringBuilder sb, JsonValue v)
		{
			if (v == null) sb.Append("null"); else v.Save(sb);
		}

		internal static void Quote(StringBuilder sb, string s) => sb.Append(JsonSerializer.Serialize(s));

		static object Value(JsonValue v) => ((JsonPrimitive)v).Value;

		public static implicit operator JsonValue(string value) => new JsonPrimitive(value);
		public static implicit operator JsonValue(bool value) => new JsonPrimitive(value);
		public static implicit operator JsonValue(int value) => new JsonPrimitive(value);
		public static implicit operator JsonValue(long value) => new JsonPrimitive(value);
		public static implicit operator JsonValue(float value) => new JsonPrimitive(value);
		public static implicit operator JsonValue(double value) => new JsonPrimitive(value);
		public static implicit operator JsonValue(decimal value) => new JsonPrimitive(value);

		public static implicit operator string(JsonValue value) => value == null ? null : (string)Value(value);
		public static implicit operator bool(JsonValue value) => Convert.ToBoolean(Value(Check(value)), NumberFormatInfo.InvariantInfo);
		public static implicit operator int(JsonValue value) => Convert.ToInt32(Value(Check(value)), NumberFormatInfo.InvariantInfo);
		public static implicit operator long(JsonValue value) => Convert.ToInt64(Value(Check(value)), NumberFormatInfo.InvariantInfo);
		public static implicit operator float(JsonValue value) => Convert.ToSingle(Value(Check(value)), NumberFormatInfo.InvariantInfo);
		public static implicit operator double(JsonValue value) => Convert.ToDouble(Value(Check(value)), NumberFormatInfo.InvariantInfo);
		public static implicit operator decimal(JsonValue value) => Convert.ToDecimal(Value(Check(value)), NumberFormatInfo.InvariantInfo);

		static JsonValue Check(JsonValue value) => value ?? throw new ArgumentNullException(nameof(value));
	}

	public class JsonPrimitive : JsonValue
	{
		internal object Value { get; }

		public JsonPrimitive(string value) { Value = value; }
		public JsonPrimitive(bool value) { Value = value; }
		public JsonPrimitive(int value) { Value = value; }
		public JsonPrimitive(long value) { Value = value; }
		public JsonPrimitive(float value) { Value = value; }
		public JsonPrimitive(double value) { Value = value; }
		public JsonPrimitive(decimal value) { Value = value; }

		public override JsonType JsonType => Value is bool ? JsonType.Boolean : Value is string || Value == null ? JsonType.String : JsonType.Number;

		internal override void Save(StringBuilder sb)
		{
			switch (Value)
			{
				case null: sb.Append("null"); break;
				case string s: Quote(sb, s); break;
				case bool b: sb.Append(b ? "true" : "false"); break;
				case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
				case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
				default: sb.Append(Convert.ToString(Value, CultureInfo.InvariantCulture)); break;
			}
		}
	}

	public class JsonObject : JsonValue, IDictionary<string, JsonValue>
	{
		/// <summary>
		/// Keys are written in the order this Dictionary yields them. Mono's JsonObject holds a
		/// sorted map, so its output is ordered by key.
		/// </summary>
		readonly Dictionary<string, JsonValue> map = new Dictionary<string, JsonValue>();

		public JsonObject(params KeyValuePair<string, JsonValue>[] items) : this((IEnumerable<KeyValuePair<string, JsonValue>>)items) { }
		public JsonObject(IEnumerable<KeyValuePair<string, JsonValue>> items)
		{
			foreach (var kv in items) map.Add(kv.Key, kv.Value);
		}

		public override JsonType JsonType => JsonType.Object;
		public override int Count => map.Count;
		public override JsonValue this[string key] { get => map[key]; set => map[key] = value; }
		public override bool ContainsKey(string key) => map.ContainsKey(key);
		public ICollection<string> Keys => map.Keys;
		public ICollection<JsonValue> Values => map.Values;
		public void Add(string key, JsonValue value) => map.Add(key, value);
		public void Add(KeyValuePair<string, JsonValue> pair) => map.Add(pair.Key, pair.Value);
		public bool Remove(string key) => map.Remove(key);
		public bool TryGetValue(string key, out JsonValue value) => map.TryGetValue(key, out value);
		public void Clear() => map.Clear();

		public override IEnumerator<JsonValue> GetEnumerator() => throw new InvalidCastException();
		IEnumerator<KeyValuePair<string, JsonValue>> IEnumerable<KeyValuePair<string, JsonValue>>.GetEnumerator() => map.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => map.GetEnumerator();
		bool ICollection<KeyValuePair<string, JsonValue>>.IsReadOnly => false;
		bool ICollection<KeyValuePair<string, JsonValue>>.Contains(KeyValuePair<string, JsonValue> item) => ((ICollection<KeyValuePair<string, JsonValue>>)map).Contains(item);
		void ICollection<KeyValuePair<string, JsonValue>>.CopyTo(KeyValuePair<string, JsonValue>[] array, int index) => ((ICollection<KeyValuePair<string, JsonValue>>)map).CopyTo(array, index);
		bool ICollection<KeyValuePair<string, JsonValue>>.Remove(KeyValuePair<string, JsonValue> item) => ((ICollection<KeyValuePair<string, JsonValue>>)map).Remove(item);

		internal override void Save(StringBuilder sb)
		{
			sb.Append('{');
			var first = true;
			foreach (var kv in map)
			{
				if (!first) sb.Append(',');
				first = false;
				Quote(sb, kv.Key);
				sb.Append(':');
				Save(sb, kv.Value);
			}
			sb.Append('}');
		}
	}

	public class JsonArray : JsonValue, IList<JsonValue>
	{
		readonly List<JsonValue> list = new List<JsonValue>();

		public JsonArray(params JsonValue[] items) : this((IEnumerable<JsonValue>)items) { }
		public JsonArray(IEnumerable<JsonValue> items) { list.AddRange(items); }

		public override JsonType JsonType => JsonType.Array;
		public override int Count => list.Count;
		public override JsonValue this[int index] { get => list[index]; set => list[index] = value; }
		public void Add(JsonValue item) => list.Add(item);
		public void Clear() => list.Clear();
		public bool Contains(JsonValue item) => list.Contains(item);
		public int IndexOf(JsonValue item) => list.IndexOf(item);
		public void Insert(int index, JsonValue item) => list.Insert(index, item);
		public bool Remove(JsonValue item) => list.Remove(item);
		public void RemoveAt(int index) => list.RemoveAt(index);
		public void CopyTo(JsonValue[] array, int index) => list.CopyTo(array, index);
		bool ICollection<JsonValue>.IsReadOnly => false;

		public override IEnumerator<JsonValue> GetEnumerator() => list.GetEnumerator();

		internal override void Save(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0) sb.Append(',');
				Save(sb, list[i]);
			}
			sb.Append(']');
		}
	}
}
