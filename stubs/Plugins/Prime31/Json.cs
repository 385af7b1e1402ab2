// Stands in for the Prime31 JSON helpers (Json, JsonObject, JsonArray): a small working
// parser and writer, written from the game's callers.
// Decoding gives JsonObject for objects, JsonArray for arrays, string, bool, null,
// long for whole numbers and double for the others.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Prime31
{
	// A decoded JSON object; ToString gives its JSON text back.
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString() { return Json.encode(this); }
	}

	// A decoded JSON array; ToString gives its JSON text back.
	public class JsonArray : List<object>
	{
		public override string ToString() { return Json.encode(this); }
	}

	public static class Json
	{
		// Returns null when the text is not JSON.
		public static object decode(string json)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			try
			{
				Reader r = new Reader(json);
				object value = r.ReadValue();
				r.SkipSpace();
				return r.AtEnd ? value : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}

		public static T decode<T>(string json)
		{
			return decode<T>(json, null);
		}

		// rootElement names a key of the top object whose value is decoded instead.
		public static T decode<T>(string json, string rootElement)
		{
			object value = decode(json);
			if (rootElement != null)
			{
				JsonObject root = value as JsonObject;
				value = root != null && root.ContainsKey(rootElement) ? root[rootElement] : null;
			}
			if (value == null)
				return default(T);
			return (T)ConvertTo(value, typeof(T));
		}

		public static string encode(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		// Turns a decoded value into the asked type: plain classes get their public fields and
		// properties with a setter (a private one too) filled, generic lists and dictionaries their items.
		static object ConvertTo(object value, Type type)
		{
			if (value == null)
				return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
			Type under = Nullable.GetUnderlyingType(type);
			if (under != null)
				type = under;
			if (type.IsInstanceOfType(value))
				return value;
			if (type == typeof(string))
				return value is IConvertible ? Convert.ToString(value, CultureInfo.InvariantCulture) : value.ToString();
			if (type.IsEnum)
				return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (type.IsPrimitive || type == typeof(decimal))
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

			JsonArray list = value as JsonArray;
			if (list != null)
			{
				if (type.IsArray)
				{
					Type item = type.GetElementType();
					Array a = Array.CreateInstance(item, list.Count);
					for (int i = 0; i < list.Count; i++)
						a.SetValue(ConvertTo(list[i], item), i);
					return a;
				}
				Type itemType = GenericArg(type, typeof(ICollection<>), 0);
				IList target = (IList)Activator.CreateInstance(type);
				foreach (object o in list)
					target.Add(itemType != null ? ConvertTo(o, itemType) : o);
				return target;
			}

			JsonObject map = value as JsonObject;
			if (map == null)
				throw new InvalidCastException("Json: cannot turn " + value.GetType().Name + " into " + type.Name);
			if (typeof(IDictionary).IsAssignableFrom(type))
			{
				Type keyType = GenericArg(type, typeof(IDictionary<,>), 0);
				Type valueType = GenericArg(type, typeof(IDictionary<,>), 1);
				IDictionary target = (IDictionary)Activator.CreateInstance(type);
				foreach (KeyValuePair<string, object> kv in map)
					target[keyType != null ? ConvertTo(kv.Key, keyType) : kv.Key] = valueType != null ? ConvertTo(kv.Value, valueType) : kv.Value;
				return target;
			}
			object result = Activator.CreateInstance(type, true);
			foreach (KeyValuePair<string, object> kv in map)
			{
				FieldInfo f = type.GetField(kv.Key, BindingFlags.Public | BindingFlags.Instance);
				if (f != null && !f.IsInitOnly)
				{
					f.SetValue(result, ConvertTo(kv.Value, f.FieldType));
					continue;
				}
				PropertyInfo p = type.GetProperty(kv.Key, BindingFlags.Public | BindingFlags.Instance);
				if (p != null && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0)
					p.SetValue(result, ConvertTo(kv.Value, p.PropertyType));
			}
			return result;
		}

		// The n-th type argument of the generic interface the type implements, or null.
		static Type GenericArg(Type type, Type generic, int n)
		{
			foreach (Type i in type.GetInterfaces())
				if (i.IsGenericType && i.GetGenericTypeDefinition() == generic)
					return i.GetGenericArguments()[n];
			return null;
		}

		static void Write(StringBuilder sb, object obj)
		{
			if (obj == null)
				sb.Append("null");
			else if (obj is string || obj is char)
				WriteString(sb, obj.ToString());
			else if (obj is bool)
				sb.Append((bool)obj ? "true" : "false");
			else if (obj is Enum)
				sb.Append(Convert.ToInt64(obj, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
			else if (obj is float || obj is double)
			{
				double d = Convert.ToDouble(obj, CultureInfo.InvariantCulture);
				if (double.IsNaN(d) || double.IsInfinity(d))
					sb.Append("null");
				else
					sb.Append(obj is float ? ((float)obj).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture));
			}
			else if (obj is IConvertible && obj.GetType().IsPrimitive || obj is decimal)
				sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
			else if (obj is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry e in (IDictionary)obj)
				{
					if (!first)
						sb.Append(',');
					first = false;
					WriteString(sb, Convert.ToString(e.Key, CultureInfo.InvariantCulture));
					sb.Append(':');
					Write(sb, e.Value);
				}
				sb.Append('}');
			}
			else if (obj is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object o in (IEnumerable)obj)
				{
					if (!first)
						sb.Append(',');
					first = false;
					Write(sb, o);
				}
				sb.Append(']');
			}
			else
				WriteFields(sb, obj);
		}

		// A plain object: its public fields and readable properties.
		static void WriteFields(StringBuilder sb, object obj)
		{
			sb.Append('{');
			bool first = true;
			Type type = obj.GetType();
			foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.IsNotSerialized)
					continue;
				sb.Append(first ? "" : ",");
				first = false;
				WriteString(sb, f.Name);
				sb.Append(':');
				Write(sb, f.GetValue(obj));
			}
			foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (p.GetGetMethod() == null || p.GetIndexParameters().Length > 0)
					continue;
				sb.Append(first ? "" : ",");
				first = false;
				WriteString(sb, p.Name);
				sb.Append(':');
				Write(sb, p.GetValue(obj));
			}
			sb.Append('}');
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		// Recursive descent over the text; any fault throws FormatException.
		class Reader
		{
			readonly string m_strText;
			int m_nPos;

			public Reader(string text) { m_strText = text; }

			public bool AtEnd { get { return m_nPos >= m_strText.Length; } }

			public void SkipSpace()
			{
				while (!AtEnd && char.IsWhiteSpace(m_strText[m_nPos]))
					m_nPos++;
			}

			char Next()
			{
				if (AtEnd)
					throw new FormatException("Json: unexpected end");
				return m_strText[m_nPos++];
			}

			void Expect(string word)
			{
				if (string.CompareOrdinal(m_strText, m_nPos, word, 0, word.Length) != 0)
					throw new FormatException("Json: bad token at " + m_nPos);
				m_nPos += word.Length;
			}

			public object ReadValue()
			{
				SkipSpace();
				if (AtEnd)
					throw new FormatException("Json: unexpected end");
				char c = m_strText[m_nPos];
				switch (c)
				{
					case '{': return ReadObject();
					case '[': return ReadArray();
					case '"': return ReadString();
					case 't': Expect("true"); return true;
					case 'f': Expect("false"); return false;
					case 'n': Expect("null"); return null;
				}
				if (c == '-' || char.IsDigit(c))
					return ReadNumber();
				throw new FormatException("Json: bad character at " + m_nPos);
			}

			JsonObject ReadObject()
			{
				JsonObject obj = new JsonObject();
				m_nPos++;
				SkipSpace();
				if (!AtEnd && m_strText[m_nPos] == '}')
				{
					m_nPos++;
					return obj;
				}
				while (true)
				{
					SkipSpace();
					if (AtEnd || m_strText[m_nPos] != '"')
						throw new FormatException("Json: key expected at " + m_nPos);
					string key = ReadString();
					SkipSpace();
					if (Next() != ':')
						throw new FormatException("Json: ':' expected at " + m_nPos);
					obj[key] = ReadValue();
					SkipSpace();
					char c = Next();
					if (c == '}')
						return obj;
					if (c != ',')
						throw new FormatException("Json: ',' expected at " + m_nPos);
				}
			}

			JsonArray ReadArray()
			{
				JsonArray list = new JsonArray();
				m_nPos++;
				SkipSpace();
				if (!AtEnd && m_strText[m_nPos] == ']')
				{
					m_nPos++;
					return list;
				}
				while (true)
				{
					list.Add(ReadValue());
					SkipSpace();
					char c = Next();
					if (c == ']')
						return list;
					if (c != ',')
						throw new FormatException("Json: ',' expected at " + m_nPos);
				}
			}

			string ReadString()
			{
				StringBuilder sb = new StringBuilder();
				m_nPos++;
				while (true)
				{
					char c = Next();
					if (c == '"')
						return sb.ToString();
					if (c != '\\')
					{
						sb.Append(c);
						continue;
					}
					c = Next();
					switch (c)
					{
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'u':
							if (m_nPos + 4 > m_strText.Length)
								throw new FormatException("Json: bad escape");
							sb.Append((char)int.Parse(m_strText.Substring(m_nPos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
							m_nPos += 4;
							break;
						default: sb.Append(c); break;
					}
				}
			}

			object ReadNumber()
			{
				int start = m_nPos;
				bool whole = true;
				while (!AtEnd && "+-0123456789.eE".IndexOf(m_strText[m_nPos]) >= 0)
				{
					char c = m_strText[m_nPos];
					if (c == '.' || c == 'e' || c == 'E')
						whole = false;
					m_nPos++;
				}
				string s = m_strText.Substring(start, m_nPos - start);
				long l;
				if (whole && long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
					return l;
				double d;
				if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return d;
				throw new FormatException("Json: bad number at " + start);
			}
		}
	}
}
