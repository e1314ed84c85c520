// Stand-in for the asset-store class JSONObject (Defective Studios): a JSON tree; parsing and printing are done by System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	/// <summary>Children of an OBJECT (in the order of keys) or an ARRAY.</summary>
	public List<JSONObject> list;
	/// <summary>Field names of an OBJECT, one per entry of list.</summary>
	List<string> keys;
	public string str;
	public float n;
	bool b;

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.OBJECT || t == Type.ARRAY) {
			list = new List<JSONObject>();
			if (t == Type.OBJECT)
				keys = new List<string>();
		}
	}

	/// <summary>Parses the text; text that is not JSON (e.g. "none") gives a NULL object without fields.</summary>
	public JSONObject(string str)
	{
		try {
			using (JsonDocument document = JsonDocument.Parse(str ?? string.Empty))
				Load(document.RootElement);
		} catch (JsonException) {
			type = Type.NULL;
		}
	}

	JSONObject() { }

	void Load(JsonElement element)
	{
		switch (element.ValueKind) {
		case JsonValueKind.Object:
			type = Type.OBJECT;
			list = new List<JSONObject>();
			keys = new List<string>();
			foreach (JsonProperty property in element.EnumerateObject()) {
				keys.Add(property.Name);
				list.Add(From(property.Value));
			}
			break;
		case JsonValueKind.Array:
			type = Type.ARRAY;
			list = new List<JSONObject>();
			foreach (JsonElement item in element.EnumerateArray())
				list.Add(From(item));
			break;
		case JsonValueKind.String:
			type = Type.STRING;
			str = element.GetString();
			break;
		case JsonValueKind.Number:
			type = Type.NUMBER;
			n = (float)element.GetDouble();
			break;
		case JsonValueKind.True:
		case JsonValueKind.False:
			type = Type.BOOL;
			b = element.GetBoolean();
			break;
		default:
			type = Type.NULL;
			break;
		}
	}

	static JSONObject From(JsonElement element)
	{
		JSONObject obj = new JSONObject();
		obj.Load(element);
		return obj;
	}

	/// <summary>Appends an element to an ARRAY.</summary>
	public void Add(JSONObject obj)
	{
		list.Add(obj);
	}

	public void AddField(string name, int val)
	{
		JSONObject number = new JSONObject(Type.NUMBER);
		number.n = val;
		AddField(name, number);
	}

	public void AddField(string name, JSONObject obj)
	{
		keys.Add(name);
		list.Add(obj);
	}

	/// <summary>The first field of that name, or null (also when this is not an OBJECT).</summary>
	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT)
			return null;
		int index = keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}

	public bool HasField(string name)
	{
		return GetField(name) != null;
	}

	public string Print(bool pretty)
	{
		using (MemoryStream stream = new MemoryStream()) {
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = pretty }))
				Write(writer);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	void Write(Utf8JsonWriter writer)
	{
		switch (type) {
		case Type.OBJECT:
			writer.WriteStartObject();
			for (int i = 0; i < list.Count; i++) {
				writer.WritePropertyName(keys[i]);
				list[i].Write(writer);
			}
			writer.WriteEndObject();
			break;
		case Type.ARRAY:
			writer.WriteStartArray();
			foreach (JSONObject item in list)
				item.Write(writer);
			writer.WriteEndArray();
			break;
		case Type.STRING:
			writer.WriteStringValue(str);
			break;
		case Type.NUMBER:
			// Whole numbers print without a fraction, e.g. 12 rather than 12.0.
			if (n == Math.Floor(n) && Math.Abs(n) < 1e15f)
				writer.WriteNumberValue((long)n);
			else
				writer.WriteNumberValue(n);
			break;
		case Type.BOOL:
			writer.WriteBooleanValue(b);
			break;
		default:
			writer.WriteNullValue();
			break;
		}
	}
}
