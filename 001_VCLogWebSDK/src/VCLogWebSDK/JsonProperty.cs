/*
 * Holds one JSON value of type null, string, number, bool, object or array, with mType telling
 * which backing field is current. Parse reads text recursively: an object goes to JsonObject's
 * text constructor, an array is cut at top-level commas by SplitItems and each item is parsed into
 * a child property, quoted text is unescaped, and anything else must be true, false, null or a
 * decimal. Most of Parse and the one-argument constructor go through SetValue to retag the value.
 * GetValue and ToString read back whichever field mType selects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace VCLogWebSDK
{
    public class JsonProperty
    {
        private JsonPropertyType mType;
        private string mString;
        private decimal mNumber;
        private bool mBool;
        private JsonObject mObject;
        private List<JsonProperty> mList;

        public JsonProperty()
        {
            this.mType = JsonPropertyType.Null;
        }

        public JsonProperty(object value)
        {
            SetValue(value);
        }

        public JsonPropertyType Type
        {
            get { return this.mType; }
        }

        public JsonProperty this[string propertyName]
        {
            get
            {
                // Reading a name from a property that is not an object gives null instead of
                // throwing.
                return this.mType == JsonPropertyType.Object ? this.mObject[propertyName] : null;
            }
            set
            {
                // Assigning a name to a non-object first replaces its value with an empty
                // JsonObject, so a Null, string or array property becomes {"name":value}.
                if (this.mType != JsonPropertyType.Object)
                    SetValue(new JsonObject());
                this.mObject[propertyName] = value;
            }
        }

        public void Parse(ref string jsonString)
        {
            // Whitespace around the value is dropped, which lets array items that follow ", "
            // parse; empty or blank text is rejected.
            string text = jsonString.Trim();
            if (text.Length == 0)
                throw new ArgumentException("传入文本不符合Json格式!" + jsonString);

            char first = text[0];
            if (first == '{')
            {
                SetValue(new JsonObject(text));
            }
            else if (first == '[')
            {
                // Only the closing bracket is checked here; e.g. [1,"x"] gives the inner text
                // 1,"x", split into 1 and "x", each parsed recursively, and any bad item throws
                // out of the whole Parse.
                if (text[text.Length - 1] != ']')
                    throw new ArgumentException("传入文本不符合Json格式!" + jsonString);
                this.mType = JsonPropertyType.Array;
                this.mList = new List<JsonProperty>();
                foreach (string item in SplitItems(text.Substring(1, text.Length - 2)))
                {
                    string itemString = item;
                    JsonProperty property = new JsonProperty();
                    property.Parse(ref itemString);
                    this.mList.Add(property);
                }
            }
            else if (first == '"' || first == '\'')
            {
                // The closing character must match the opening quote, and a lone quote fails the
                // length check. Only \" and \\ are unescaped, so sequences such as \n stay as two
                // characters.
                if (text.Length < 2 || text[text.Length - 1] != first)
                    throw new ArgumentException("传入文本不符合Json格式!" + jsonString);
                SetValue(text.Substring(1, text.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\"));
            }
            else if (text == "true" || text == "false")
            {
                SetValue(text == "true");
            }
            else if (text == "null")
            {
                SetValue(null);
            }
            else
            {
                decimal number;
                // Float style with invariant culture accepts -1.5 and 1e3 but not 1,5; text beyond
                // decimal's range also fails and throws.
                if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    throw new ArgumentException("传入文本不符合Json格式!" + jsonString);
                SetValue(number);
            }
        }

        //按顶层逗号拆分数组元素
        private static List<string> SplitItems(string text)
        {
            // quote holds the opening quote character while inside a string, so commas and
            // brackets there stay text; depth counts [ and { together. E.g. 1,"a,b",[2,3] yields
            // 1, "a,b" and [2,3].
            List<string> items = new List<string>();
            StringBuilder temp = new StringBuilder();
            int depth = 0;
            char quote = '\0';
            foreach (char ch in text)
            {
                if (quote != '\0')
                {
                    if (ch == quote)
                        quote = '\0';
                }
                else if (ch == '"' || ch == '\'')
                    quote = ch;
                else if (ch == '{' || ch == '[')
                    depth++;
                else if (ch == '}' || ch == ']')
                    depth--;
                else if (ch == ',' && depth == 0)
                {
                    items.Add(temp.ToString());
                    temp.Length = 0;
                    continue;
                }
                temp.Append(ch);
            }
            // Trailing text is added when it is not blank or when a comma came before it, so []
            // parses as an empty array, while 1, gives 1 and an empty item that Parse rejects.
            if (temp.ToString().Trim().Length > 0 || items.Count > 0)
                items.Add(temp.ToString());
            return items;
        }

        public object GetValue()
        {
            // Numbers always come back boxed as decimal; an object or array comes back as the
            // stored JsonObject or list itself, so changes made through it change this property.
            switch (this.mType)
            {
                case JsonPropertyType.String:
                    return this.mString;
                case JsonPropertyType.Number:
                    return this.mNumber;
                case JsonPropertyType.Bool:
                    return this.mBool;
                case JsonPropertyType.Object:
                    return this.mObject;
                case JsonPropertyType.Array:
                    return this.mList;
                default:
                    return null;
            }
        }

        public T GetValue<T>()
        {
            // Null and exact type matches are cast directly; otherwise Convert.ChangeType converts
            // with invariant culture, e.g. Number 100m asked as int gives 100. A Null property
            // asked for a non-nullable value type throws on the cast.
            object value = GetValue();
            if (value == null || value is T)
                return (T)value;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public void SetValue(object value)
        {
            this.mObject = null;
            this.mList = null;
            if (value == null)
                this.mType = JsonPropertyType.Null;
            else if (value is JsonObject)
            {
                this.mType = JsonPropertyType.Object;
                this.mObject = (JsonObject)value;
            }
            else if (value is string)
            {
                this.mType = JsonPropertyType.String;
                this.mString = (string)value;
            }
            else if (value is bool)
            {
                this.mType = JsonPropertyType.Bool;
                this.mBool = (bool)value;
            }
            else if (value is JsonProperty)
                SetValue(((JsonProperty)value).GetValue());
            else if (value is IEnumerable<JsonProperty>)
            {
                this.mType = JsonPropertyType.Array;
                this.mList = ((IEnumerable<JsonProperty>)value).ToList();
            }
            else
            {
                this.mType = JsonPropertyType.Number;
                // Every other type is taken as a number, e.g. 12L becomes 12m; types with no
                // decimal conversion throw.
                this.mNumber = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
        }

        //添加数组元素
        public void Add(JsonObject value)
        {
            // Only JsonObject items can be appended; a property that is not an array first loses
            // its value to an empty list, so the first Add on a new property gives [{…}].
            if (this.mType != JsonPropertyType.Array)
            {
                this.mType = JsonPropertyType.Array;
                this.mObject = null;
                this.mList = new List<JsonProperty>();
            }
            this.mList.Add(new JsonProperty(value));
        }

        public override string ToString()
        {
            return ToString("");
        }

        public string ToString(string format)
        {
            switch (this.mType)
            {
                case JsonPropertyType.String:
                    // Backslashes are doubled before quotes are escaped, so the backslashes added
                    // for quotes aren't doubled again: a"b is written as "a\"b".
                    return "\"" + this.mString.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                case JsonPropertyType.Number:
                    return this.mNumber.ToString(string.IsNullOrEmpty(format) ? "G" : format, CultureInfo.InvariantCulture);
                case JsonPropertyType.Bool:
                    return this.mBool ? "true" : "false";
                case JsonPropertyType.Object:
                    return this.mObject.ToString(format);
                case JsonPropertyType.Array:
                    return "[" + string.Join(",", this.mList.Select(p => p.ToString(format)).ToArray()) + "]";
                default:
                    return "null";
            }
        }
    }
}
