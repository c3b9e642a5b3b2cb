// Replacement for the JSONObject JSON library (not available here): a small working JSON tree that parses
// and prints real JSON. Holds only the members the game calls; fields and array items keep their order.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    /// <summary>
    /// The library's Type also has a BAKED member, which this stub lacks.
    /// </summary>
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float n;
    public long i;
    public bool b;

    private bool _useInt;

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
            keys = new List<string>();
        }
    }

    public static JSONObject Create(string val)
    {
        int index = 0;
        JSONObject obj = ParseValue(val, ref index);
        SkipWhitespace(val, ref index);
        if (index != val.Length)
        {
            throw new System.FormatException("Unexpected text after JSON value at " + index);
        }
        return obj;
    }

    public JSONObject this[string key]
    {
        get
        {
            int index = keys == null ? -1 : keys.IndexOf(key);
            return index < 0 ? null : list[index];
        }
    }

    public JSONObject this[int index]
    {
        get { return list[index]; }
    }

    public void Add(JSONObject obj)
    {
        list.Add(obj);
    }

    public void Add(string val)
    {
        Add(StringObject(val));
    }

    public void AddField(string name, JSONObject obj)
    {
        // In the library, AddField first turns a null or array value into an object and skips a
        // null obj. This stub adds the pair as it is, and throws on any type other than OBJECT or
        // ARRAY, because keys is null for those types.
        keys.Add(name);
        list.Add(obj);
    }

    public void AddField(string name, string val)
    {
        AddField(name, StringObject(val));
    }

    public void AddField(string name, bool val)
    {
        JSONObject obj = new JSONObject(Type.BOOL);
        obj.b = val;
        AddField(name, obj);
    }

    public void AddField(string name, int val)
    {
        AddField(name, IntObject(val));
    }

    public void AddField(string name, float val)
    {
        JSONObject obj = new JSONObject(Type.NUMBER);
        obj.n = val;
        obj.i = (long)val;
        AddField(name, obj);
    }

    public bool HasField(string name)
    {
        return keys != null && keys.Contains(name);
    }

    // The ref forms leave the value alone when the field is absent.
    public void GetField(ref string field, string name)
    {
        JSONObject obj = this[name];
        if (obj != null)
        {
            field = obj.str;
        }
    }

    public void GetField(ref int field, string name)
    {
        JSONObject obj = this[name];
        if (obj != null)
        {
            field = (int)obj.i;
        }
    }

    public void GetField(ref float field, string name)
    {
        JSONObject obj = this[name];
        if (obj != null)
        {
            field = obj.n;
        }
    }

    public void GetField(ref bool field, string name)
    {
        JSONObject obj = this[name];
        if (obj != null)
        {
            field = obj.b;
        }
    }

    public void GetField(out bool field, string name, bool fallback)
    {
        field = fallback;
        GetField(ref field, name);
    }

    public void GetField(out float field, string name, float fallback)
    {
        field = fallback;
        GetField(ref field, name);
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        Print(builder);
        return builder.ToString();
    }

    private void Print(StringBuilder builder)
    {
        switch (type)
        {
            case Type.STRING:
                // A null string prints as null, which reads back as a null str.
                if (str == null)
                {
                    builder.Append("null");
                }
                else
                {
                    PrintString(builder, str);
                }
                break;
            case Type.NUMBER:
                builder.Append(_useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                builder.Append(b ? "true" : "false");
                break;
            case Type.NULL:
                builder.Append("null");
                break;
            case Type.OBJECT:
                builder.Append('{');
                for (int index = 0; index < list.Count; index++)
                {
                    if (index > 0)
                    {
                        builder.Append(',');
                    }
                    PrintString(builder, keys[index]);
                    builder.Append(':');
                    list[index].Print(builder);
                }
                builder.Append('}');
                break;
            case Type.ARRAY:
                builder.Append('[');
                for (int index = 0; index < list.Count; index++)
                {
                    if (index > 0)
                    {
                        builder.Append(',');
                    }
                    list[index].Print(builder);
                }
                builder.Append(']');
                break;
        }
    }

    private static void PrintString(StringBuilder builder, string val)
    {
        builder.Append('"');
        foreach (char c in val)
        {
            switch (c)
            {
                case '"': builder.Append("\\\""); break;
                case '\\': builder.Append("\\\\"); break;
                case '\n': builder.Append("\\n"); break;
                case '\r': builder.Append("\\r"); break;
                case '\t': builder.Append("\\t"); break;
                case '\b': builder.Append("\\b"); break;
                case '\f': builder.Append("\\f"); break;
                default:
                    if (c < ' ')
                    {
                        builder.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        builder.Append(c);
                    }
                    break;
            }
        }
        builder.Append('"');
    }

    private static JSONObject StringObject(string val)
    {
        JSONObject obj = new JSONObject(Type.STRING);
        obj.str = val;
        return obj;
    }

    private static JSONObject IntObject(long val)
    {
        JSONObject obj = new JSONObject(Type.NUMBER);
        obj._useInt = true;
        obj.i = val;
        obj.n = val;
        return obj;
    }

    private static void SkipWhitespace(string text, ref int index)
    {
        while (index < text.Length && char.IsWhiteSpace(text[index]))
        {
            index++;
        }
    }

    private static JSONObject ParseValue(string text, ref int index)
    {
        SkipWhitespace(text, ref index);
        if (index >= text.Length)
        {
            throw new System.FormatException("Unexpected end of JSON");
        }

        char c = text[index];
        if (c == '{')
        {
            JSONObject obj = new JSONObject(Type.OBJECT);
            index++;
            SkipWhitespace(text, ref index);
            if (text[index] == '}')
            {
                index++;
                return obj;
            }
            while (true)
            {
                SkipWhitespace(text, ref index);
                string key = ParseString(text, ref index);
                SkipWhitespace(text, ref index);
                Expect(text, ref index, ':');
                obj.AddField(key, ParseValue(text, ref index));
                SkipWhitespace(text, ref index);
                if (text[index] == ',')
                {
                    index++;
                    continue;
                }
                Expect(text, ref index, '}');
                return obj;
            }
        }
        if (c == '[')
        {
            JSONObject obj = new JSONObject(Type.ARRAY);
            index++;
            SkipWhitespace(text, ref index);
            if (text[index] == ']')
            {
                index++;
                return obj;
            }
            while (true)
            {
                obj.Add(ParseValue(text, ref index));
                SkipWhitespace(text, ref index);
                if (text[index] == ',')
                {
                    index++;
                    continue;
                }
                Expect(text, ref index, ']');
                return obj;
            }
        }
        if (c == '"')
        {
            return StringObject(ParseString(text, ref index));
        }
        if (Literal(text, ref index, "true") || Literal(text, ref index, "false"))
        {
            JSONObject obj = new JSONObject(Type.BOOL);
            obj.b = c == 't';
            return obj;
        }
        if (Literal(text, ref index, "null"))
        {
            return new JSONObject(Type.NULL);
        }
        return ParseNumber(text, ref index);
    }

    private static JSONObject ParseNumber(string text, ref int index)
    {
        int start = index;
        while (index < text.Length && "+-0123456789.eE".IndexOf(text[index]) >= 0)
        {
            index++;
        }
        string number = text.Substring(start, index - start);

        long integer;
        if (number.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
        {
            return IntObject(integer);
        }

        JSONObject obj = new JSONObject(Type.NUMBER);
        obj.n = float.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
        obj.i = (long)obj.n;
        return obj;
    }

    private static string ParseString(string text, ref int index)
    {
        Expect(text, ref index, '"');
        StringBuilder builder = new StringBuilder();
        while (text[index] != '"')
        {
            char c = text[index++];
            if (c != '\\')
            {
                builder.Append(c);
                continue;
            }
            char escape = text[index++];
            switch (escape)
            {
                case 'n': builder.Append('\n'); break;
                case 'r': builder.Append('\r'); break;
                case 't': builder.Append('\t'); break;
                case 'b': builder.Append('\b'); break;
                case 'f': builder.Append('\f'); break;
                case 'u':
                    builder.Append((char)int.Parse(text.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    index += 4;
                    break;
                default: builder.Append(escape); break;
            }
        }
        index++;
        return builder.ToString();
    }

    private static bool Literal(string text, ref int index, string literal)
    {
        if (string.CompareOrdinal(text, index, literal, 0, literal.Length) == 0)
        {
            index += literal.Length;
            return true;
        }
        return false;
    }

    private static void Expect(string text, ref int index, char c)
    {
        if (index >= text.Length || text[index] != c)
        {
            throw new System.FormatException("Expected '" + c + "' at " + index);
        }
        index++;
    }
}
