// Stand-in for the JSONObject library: a JSON tree with typed fields, parsed by System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public string str;
	public double n;
	public bool b;

	/// <summary>
	/// The library exposes these as the public fields keys and list; here they are private,
	/// reachable only through HasField and GetField.
	/// </summary>
	readonly List<string> m_keys = new List<string>();
	readonly List<JSONObject> m_list = new List<JSONObject>();

	public JSONObject()
	{
	}

	public JSONObject(string json)
	{
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			Fill(doc.RootElement);
		}
	}

	void Fill(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				foreach (JsonProperty p in e.EnumerateObject())
				{
					JSONObject field = new JSONObject();
					field.Fill(p.Value);
					m_keys.Add(p.Name);
					m_list.Add(field);
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				foreach (JsonElement item in e.EnumerateArray())
				{
					JSONObject element = new JSONObject();
					element.Fill(item);
					m_list.Add(element);
				}
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = e.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				n = e.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				b = e.GetBoolean();
				break;
		}
	}

	public bool HasField(string name)
	{
		return m_keys.Contains(name);
	}

	public JSONObject GetField(string name)
	{
		int index = m_keys.IndexOf(name);
		return index < 0 ? null : m_list[index];
	}
}
