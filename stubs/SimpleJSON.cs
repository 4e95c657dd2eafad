// Stand-in for the SimpleJSON library (namespace SimpleJSON): JSON.Parse and the node types the scripts use;
// parsing hands on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// Parses JSON text (names may be unquoted) into nodes.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(aJSON));
            reader.DateParseHandling = DateParseHandling.None;
            return JSONNode.From(JToken.Load(reader));
        }
    }

    public abstract class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }
        public virtual JSONNode this[string aKey] { get { return null; } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<string> Keys { get { yield break; } }

        public virtual int AsInt
        {
            get { return (int)AsDouble(); }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual float AsFloat
        {
            get { return (float)AsDouble(); }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        double AsDouble()
        {
            double v;
            return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONObject AsObject { get { return this as JSONObject; } }

        internal virtual void Add(string aKey, JSONNode aItem) { }
        internal abstract JToken ToToken();

        /// <summary>
        /// The node as compact JSON text.
        /// </summary>
        public override string ToString()
        {
            return ToToken().ToString(Formatting.None);
        }

        internal static JSONNode From(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    JSONObject obj = new JSONObject();
                    foreach (JProperty p in ((JObject)token).Properties())
                        obj[p.Name] = From(p.Value);
                    return obj;
                case JTokenType.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JToken t in (JArray)token)
                        arr.list.Add(From(t));
                    return arr;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return new JSONNumber((double)token);
                case JTokenType.Boolean:
                    return new JSONBool((bool)token);
                case JTokenType.Null:
                    return new JSONNull();
                default:
                    return new JSONString((string)token);
            }
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONString(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return (d == null) ? null : d.Value;
        }

        /// <summary>
        /// A JSON null and a missing key (not yet assigned) equal null, as in SimpleJSON.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            bool aIsNull = ReferenceEquals(a, null) || a is JSONNull || a is JSONLazyCreator;
            bool bIsNull = ReferenceEquals(b, null) || b is JSONNull || b is JSONLazyCreator;
            return aIsNull && bIsNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class JSONArray : JSONNode
    {
        internal List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return (aIndex < 0 || aIndex >= list.Count) ? new JSONLazyCreator(this, null) : list[aIndex]; }
            set { if (aIndex < 0 || aIndex >= list.Count) list.Add(value); else list[aIndex] = value; }
        }

        public override int Count { get { return list.Count; } }

        internal override void Add(string aKey, JSONNode aItem)
        {
            list.Add(aItem);
        }

        internal override JToken ToToken()
        {
            JArray a = new JArray();
            foreach (JSONNode n in list)
                a.Add(n.ToToken());
            return a;
        }
    }

    public class JSONObject : JSONNode
    {
        Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get { JSONNode n; return dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey); }
            set { dict[aKey] = value ?? new JSONNull(); }
        }

        public override int Count { get { return dict.Count; } }
        public override IEnumerable<string> Keys { get { return new List<string>(dict.Keys); } }

        internal override void Add(string aKey, JSONNode aItem)
        {
            this[aKey] = aItem;
        }

        internal override JToken ToToken()
        {
            JObject o = new JObject();
            foreach (KeyValuePair<string, JSONNode> kv in dict)
                o[kv.Key] = kv.Value.ToToken();
            return o;
        }
    }

    class JSONString : JSONNode
    {
        string data;

        public JSONString(string aData)
        {
            data = aData;
        }

        public override string Value { get { return data; } set { data = value; } }

        internal override JToken ToToken()
        {
            return new JValue(data);
        }
    }

    class JSONNumber : JSONNode
    {
        double data;

        public JSONNumber(double aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data.ToString(CultureInfo.InvariantCulture); }
            // Text that does not parse sets the number to 0, since TryParse writes its out
            // argument either way; SimpleJSON keeps the old number then.
            set { double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out data); }
        }

        internal override JToken ToToken()
        {
            return (data == System.Math.Floor(data) && System.Math.Abs(data) < 1e15) ? new JValue((long)data) : new JValue(data);
        }
    }

    class JSONBool : JSONNode
    {
        bool data;

        public JSONBool(bool aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data ? "true" : "false"; }
            // Text that bool.TryParse rejects sets this to false for the same reason, where
            // SimpleJSON leaves the old value.
            set { bool.TryParse(value, out data); }
        }

        internal override JToken ToToken()
        {
            return new JValue(data);
        }
    }

    class JSONNull : JSONNode
    {
        public override string Value { get { return "null"; } }

        internal override JToken ToToken()
        {
            return JValue.CreateNull();
        }
    }

    /// <summary>
    /// What reading a missing key or index gives: equals null, reads as empty, and adds itself to its parent
    /// when assigned (a value, AsInt/AsFloat, or a key of its own).
    /// </summary>
    class JSONLazyCreator : JSONNode
    {
        JSONNode node;
        string key;

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            node = aNode;
            key = aKey;
        }

        T Set<T>(T aVal) where T : JSONNode
        {
            node.Add(key, aVal);
            return aVal;
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { Set(new JSONObject())[aKey] = value; }
        }

        public override int AsInt { set { Set(new JSONNumber(value)); } }
        public override float AsFloat { set { Set(new JSONNumber(value)); } }
        public override JSONArray AsArray { get { return Set(new JSONArray()); } }
        public override JSONObject AsObject { get { return Set(new JSONObject()); } }

        internal override void Add(string aKey, JSONNode aItem)
        {
            Set(new JSONObject())[aKey] = aItem;
        }

        internal override JToken ToToken()
        {
            // A missing node therefore prints as a quoted empty string, two quote characters,
            // while SimpleJSON prints it without quotes.
            return new JValue("");
        }
    }
}
