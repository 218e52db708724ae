// Stand-in for the SimpleJSON library's nodes (JSONNode, JSONArray); System.Text.Json does the parsing and writing.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		enum Kind { Object, String, Number, Bool, Null, Missing }

		Kind m_kind = Kind.Object;
		string m_value;
		readonly Dictionary<string, JSONNode> m_members = new Dictionary<string, JSONNode>();

		public static JSONNode Parse(string aJSON)
		{
			using (JsonDocument doc = JsonDocument.Parse(aJSON))
			{
				return From(doc.RootElement);
			}
		}

		static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONNode obj = new JSONNode();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						obj.m_members[p.Name] = From(p.Value);
					}
					return obj;
				case JsonValueKind.Array:
					JSONArray array = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray())
					{
						array.Add(From(item));
					}
					return array;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					return new JSONNode { m_kind = Kind.Number, m_value = e.GetRawText() };
				case JsonValueKind.True:
				case JsonValueKind.False:
					return new JSONNode { m_kind = Kind.Bool, m_value = e.GetRawText() };
				default:
					return new JSONNode { m_kind = Kind.Null, m_value = "" };
			}
		}

		// A key the object lacks reads as a node that equals null.
		public JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				return m_members.TryGetValue(aKey, out node) ? node : new JSONNode { m_kind = Kind.Missing, m_value = "" };
			}
			set { m_members[aKey] = value; }
		}

		public virtual string Value
		{
			get { return m_value ?? ""; }
		}

		public int AsInt
		{
			get
			{
				double v;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (int)v : 0;
			}
		}

		public float AsFloat
		{
			get
			{
				float v;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
			}
		}

		public bool AsBool
		{
			get
			{
				bool v;
				// Any text other than true or false gives false here, whereas SimpleJSON gives
				// true for a non-empty value that is not such text.
				return bool.TryParse(Value, out v) && v;
			}
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public static implicit operator JSONNode(string s)
		{
			return new JSONNode { m_kind = Kind.String, m_value = s };
		}

		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			bool aNull = ReferenceEquals(a, null) || a.m_kind == Kind.Missing || a.m_kind == Kind.Null;
			JSONNode bNode = b as JSONNode;
			bool bNull = b == null || (bNode != null && (bNode.m_kind == Kind.Missing || bNode.m_kind == Kind.Null));
			return aNull && bNull;
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				{
					Write(writer);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		internal virtual void Write(Utf8JsonWriter writer)
		{
			switch (m_kind)
			{
				case Kind.Object:
					writer.WriteStartObject();
					foreach (KeyValuePair<string, JSONNode> member in m_members)
					{
						writer.WritePropertyName(member.Key);
						member.Value.Write(writer);
					}
					writer.WriteEndObject();
					break;
				case Kind.String:
					writer.WriteStringValue(m_value);
					break;
				case Kind.Number:
				case Kind.Bool:
					writer.WriteRawValue(m_value);
					break;
				default:
					writer.WriteNullValue();
					break;
			}
		}
	}

	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		readonly List<JSONNode> m_list = new List<JSONNode>();

		internal void Add(JSONNode aItem)
		{
			m_list.Add(aItem);
		}

		public override string Value
		{
			get { return ""; }
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return m_list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal override void Write(Utf8JsonWriter writer)
		{
			writer.WriteStartArray();
			foreach (JSONNode item in m_list)
			{
				item.Write(writer);
			}
			writer.WriteEndArray();
		}
	}
}
