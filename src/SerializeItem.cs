/*
 * Each item becomes one XML element named item. It carries optional key and version attributes, a
 * type and value pair when it holds a value, and its children nested inside in list order.
 * Serialize writes this tree without indentation through ToElement. Deserialize parses the text
 * and rebuilds the tree through FromElement, reading only child elements named item. The typed
 * getters find a child by key and return its value only when the stored type matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

/// <summary>
/// A named item for storage: it may hold one typed value (string, bool, int, long, float) and child
/// items, and the top item of a stored tree carries a version. Serialize writes the tree as text and
/// Deserialize reads it back, culture-invariantly; empty or unreadable text gives an empty item,
/// never null.
/// </summary>
public class SerializeItem {
	private string _key;
	private object _value;
	private string _version;
	/// <summary>
	/// Children stay in insertion order. AddItem never checks for a repeated key, and GetItem finds
	/// only the first match.
	/// </summary>
	private List<SerializeItem> _items = new List<SerializeItem>();

	public SerializeItem(string key) : this(key, null, null) {
	}

	public SerializeItem(string key, object value, string version) {
		_key = key;
		_value = value;
		_version = version;
	}

	public string Key {
		get {
			return _key;
		}
	}

	public List<SerializeItem> Items {
		get {
			return _items;
		}
	}

	public void AddItem(SerializeItem item) {
		_items.Add(item);
	}

	/// <summary>
	/// A child with a key and no value.
	/// </summary>
	public void AddItem(string key) {
		_items.Add(new SerializeItem(key));
	}

	public void AddItem(string key, string value) {
		_items.Add(new SerializeItem(key, value, null));
	}

	public void AddItem(string key, bool value) {
		_items.Add(new SerializeItem(key, value, null));
	}

	public void AddItem(string key, int value) {
		_items.Add(new SerializeItem(key, value, null));
	}

	public void AddItem(string key, long value) {
		_items.Add(new SerializeItem(key, value, null));
	}

	public void AddItem(string key, float value) {
		_items.Add(new SerializeItem(key, value, null));
	}

	public string GetItemStringValue(string key, string defaultValue) {
		SerializeItem item = GetItem(key);
		// A child with no value counts as a string: AddItem("k") then GetItemStringValue("k", "x")
		// gives null, not "x".
		return item != null && (item._value is string || item._value == null) ? (string)item._value : defaultValue;
	}

	public bool GetItemBoolValue(string key, bool defaultValue) {
		SerializeItem item = GetItem(key);
		return item != null && item._value is bool ? (bool)item._value : defaultValue;
	}

	public int GetItemIntValue(string key, int defaultValue) {
		SerializeItem item = GetItem(key);
		return item != null && item._value is int ? (int)item._value : defaultValue;
	}

	public long GetItemLongValue(string key, long defaultValue) {
		SerializeItem item = GetItem(key);
		if (item != null && item._value is long) {
			return (long)item._value;
		}
		// A stored int is widened: AddItem("n", 5) then GetItemLongValue("n", -1) gives 5. The int
		// getter does not accept a stored long.
		return item != null && item._value is int ? (int)item._value : defaultValue;
	}

	public float GetItemFloatValue(string key, float defaultValue) {
		SerializeItem item = GetItem(key);
		// Only a stored float counts; a stored int 3 returns the default.
		return item != null && item._value is float ? (float)item._value : defaultValue;
	}

	/// <summary>
	/// The first child with that key, or null.
	/// </summary>
	private SerializeItem GetItem(string key) {
		foreach (SerializeItem item in _items) {
			if (item._key == key) {
				return item;
			}
		}
		return null;
	}

	public string Serialize() {
		return ToElement().ToString(SaveOptions.DisableFormatting);
	}

	public static SerializeItem Deserialize(string text) {
		if (!string.IsNullOrEmpty(text)) {
			try {
				// One bad number anywhere in the tree makes parsing throw, and the whole text then
				// reads as empty. The root element's name is not checked.
				return FromElement(XElement.Parse(text));
			} catch (Exception) {
				// Unreadable text is treated as no data.
			}
		}
		// The empty item's key is string.Empty, not null.
		return new SerializeItem(string.Empty);
	}

	private XElement ToElement() {
		XElement element = new XElement("item");
		if (_key != null) {
			element.SetAttributeValue("key", _key);
		}
		if (_version != null) {
			element.SetAttributeValue("version", _version);
		}
		if (_value is string) {
			element.SetAttributeValue("type", "string");
			element.SetAttributeValue("value", _value);
		} else if (_value is bool) {
			element.SetAttributeValue("type", "bool");
			element.SetAttributeValue("value", (bool)_value ? "true" : "false");
		} else if (_value is int) {
			element.SetAttributeValue("type", "int");
			element.SetAttributeValue("value", ((int)_value).ToString(CultureInfo.InvariantCulture));
		} else if (_value is long) {
			element.SetAttributeValue("type", "long");
			element.SetAttributeValue("value", ((long)_value).ToString(CultureInfo.InvariantCulture));
		} else if (_value is float) {
			element.SetAttributeValue("type", "float");
			// The R format keeps enough digits for the float to parse back to the same value.
			element.SetAttributeValue("value", ((float)_value).ToString("R", CultureInfo.InvariantCulture));
		}
		foreach (SerializeItem item in _items) {
			element.Add(item.ToElement());
		}
		return element;
	}

	private static SerializeItem FromElement(XElement element) {
		string text = (string)element.Attribute("value");
		object value = null;
		// A missing type attribute casts to null and matches no case, as does an unknown type, so
		// the value stays null.
		switch ((string)element.Attribute("type")) {
		case "string":
			value = text;
			break;
		case "bool":
			// Only the exact text true gives true; True or 1 read as false.
			value = text == "true";
			break;
		case "int":
			value = int.Parse(text, CultureInfo.InvariantCulture);
			break;
		case "long":
			value = long.Parse(text, CultureInfo.InvariantCulture);
			break;
		case "float":
			value = float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			break;
		}
		// A missing key or version attribute becomes null, which ToElement then leaves out when
		// writing.
		SerializeItem item = new SerializeItem((string)element.Attribute("key"), value, (string)element.Attribute("version"));
		foreach (XElement child in element.Elements("item")) {
			item._items.Add(FromElement(child));
		}
		return item;
	}
}
