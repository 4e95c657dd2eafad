// Stand-in for the JSONObject library (global namespace): a parsed JSON value with fields, keys and list;
// parsing hands on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    public Type type = Type.NULL;
    /// <summary>
    /// Field names of an OBJECT, in order; list holds their values (or an ARRAY's elements).
    /// </summary>
    public List<string> keys = new List<string>();
    public List<JSONObject> list = new List<JSONObject>();
    /// <summary>
    /// The text of a STRING.
    /// </summary>
    public string str;
    JToken token;

    public JSONObject(string str)
        : this(Load(str))
    {
    }

    JSONObject(JToken token)
    {
        this.token = token;
        switch (token.Type)
        {
            case JTokenType.Object:
                type = Type.OBJECT;
                foreach (JProperty p in ((JObject)token).Properties())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JTokenType.Array:
                type = Type.ARRAY;
                foreach (JToken t in (JArray)token)
                    list.Add(new JSONObject(t));
                break;
            case JTokenType.Integer:
            case JTokenType.Float:
                type = Type.NUMBER;
                break;
            case JTokenType.Boolean:
                type = Type.BOOL;
                break;
            case JTokenType.Null:
                break;
            default:
                type = Type.STRING;
                this.str = (string)token;
                break;
        }
    }

    static JToken Load(string text)
    {
        JsonTextReader reader = new JsonTextReader(new StringReader(text));
        reader.DateParseHandling = DateParseHandling.None;
        return JToken.Load(reader);
    }

    public bool HasField(string name)
    {
        return keys.Contains(name);
    }

    /// <summary>
    /// The field's value, or null when there is no such field.
    /// </summary>
    public JSONObject GetField(string name)
    {
        int i = keys.IndexOf(name);
        return i < 0 ? null : list[i];
    }

    /// <summary>
    /// Compact JSON: a number prints its digits, a string in quotes.
    /// </summary>
    public override string ToString()
    {
        return token.ToString(Formatting.None);
    }

    public static implicit operator bool(JSONObject o)
    {
        return (object)o != null;
    }
}
