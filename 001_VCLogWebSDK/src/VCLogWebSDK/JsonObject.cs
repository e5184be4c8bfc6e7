/*
 * Holds a case-insensitive map of property names to JsonProperty values, built empty, through a
 * callback, or by scanning a JSON object string one character at a time. The parser finds
 * top-level name and value pairs by tracking quote and bracket nesting with stacks. For each name
 * it creates a JsonProperty and hands the raw value text to that property's own Parse. The indexer
 * creates the dictionary on the first set, so IsNull stays true and ToString gives "{}" until a
 * property is added, and serialization writes each entry as a quoted name followed by the
 * property's own ToString output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VCLogWebSDK
{
    public class JsonObject
    {
        /// <summary>
        /// Stays null until the indexer setter first runs; names then compare case-insensitively.
        /// </summary>
        private Dictionary<string, JsonProperty> mProperty;

        public JsonObject()
        {
            this.mProperty = null;
        }

        public JsonObject(string jsonString) 
        {
            Parse(ref jsonString);
        }

        /// <summary>
        /// The callback receives this instance before the constructor returns; a null callback
        /// leaves the object empty.
        /// </summary>
        public JsonObject(SetPropertiesDelegate callback)
        {
            if (callback != null)
                callback(this);
        }

        /// <summary>
        /// Scans only the characters between the outer braces: strStack marks an open quote around
        /// a name, escapeStack an open quote inside a value, and arrayStack the closers expected
        /// for nested arrays or objects, so a colon or comma acts as a separator only at top level.
        /// </summary>
        private void Parse(ref string jsonString)
        {
            int length = jsonString.Length;

            if (string.IsNullOrEmpty(jsonString) ||
                jsonString.Substring(0, 1) != "{" ||
                jsonString.Substring(jsonString.Length - 1, 1) != "}")
                throw new ArgumentException("传入文本不符合Json格式!" + jsonString);

            Stack<char> strStack = new Stack<char>();
            Stack<char> arrayStack = new Stack<char>();
            Stack<char> escapeStack = new Stack<char>();
            StringBuilder temp = new StringBuilder();
            char ch;
            bool inProperty = false;
            JsonProperty curProperty = null;

            // For {"a":1,"b":[2,3]} the quotes around a are dropped, the colon registers property
            // a, and the comma passes "1" to it; b collects "[2,3]", whose inner comma is kept
            // because arrayStack is not empty, and is parsed after the loop.
            for (int i = 1; i <= length - 2; i++)
            {
                ch = jsonString[i];

                // Spaces outside quotes are dropped, so whitespace between tokens never reaches
                // names or values.
                if (ch == ' ' && strStack.Count == 0 && escapeStack.Count == 0)
                    continue;
                // Before the colon, quotes delimit the name: the opening quote clears temp and
                // neither quote is kept.
                if ((ch == '\'' || ch == '"') && strStack.Count == 0 && !inProperty)
                {
                    temp.Length = 0;
                    strStack.Push(ch);
                    continue;
                }
                if ((ch == '\'' || ch == '"') && strStack.Count > 0 && strStack.Peek() == ch && !inProperty)
                {
                    strStack.Pop();
                    continue;
                }
                // Inside a value, quotes are kept in temp so the property parser sees the quoted
                // text, and while escapeStack is set, commas and brackets count as ordinary
                // characters.
                if ((ch == '\'' || ch == '"') && inProperty && escapeStack.Count == 0)
                {
                    temp.Append(ch);
                    escapeStack.Push(ch);
                    continue;
                }
                if ((ch == '\'' || ch == '"') && inProperty && escapeStack.Count > 0 && escapeStack.Peek() == ch)
                {
                    temp.Append(ch);
                    escapeStack.Pop();
                    continue;
                }
                // Pushes the matching closer so only that character ends this nesting level;
                // brackets stay in the value text.
                if ((ch == '[' || ch == '{') && strStack.Count == 0 && escapeStack.Count == 0)
                {
                    arrayStack.Push(ch == '[' ? ']' : '}');
                    temp.Append(ch);
                    continue;
                }
                if ((ch == ']' || ch == '}') && strStack.Count == 0 && escapeStack.Count == 0 && arrayStack.Peek() == ch)
                {
                    arrayStack.Pop();
                    temp.Append(ch);
                    continue;
                }
                // The name is registered before its value is parsed; a repeated name replaces the
                // earlier property.
                if (ch == ':' && strStack.Count == 0 && arrayStack.Count == 0 && !inProperty)
                {
                    curProperty = new JsonProperty();
                    this[temp.ToString()] = curProperty;

                    inProperty = true;
                    temp.Length = 0;
                    continue;
                }
                // A top-level comma ends the current value, which goes to the property's Parse;
                // clearing inProperty makes the next quotes read as a name.
                if (ch == ',' && strStack.Count == 0 && arrayStack.Count == 0 && escapeStack.Count == 0)
                {
                    if (curProperty != null)
                    {
                        string tempString = temp.ToString();
                        curProperty.Parse(ref tempString);
                    }

                    inProperty = false;
                    temp.Length = 0;
                    continue;
                }

                temp.Append(ch);
            }

            // The last pair has no trailing comma, so its text is parsed here, but only while the
            // property's type is still Null.
            if (temp.Length > 0 && curProperty != null && curProperty.Type == JsonPropertyType.Null)
            {
                string tempString = temp.ToString();
                curProperty.Parse(ref tempString);
            }
        }

        /// <summary>
        /// Gives null for a missing name or before any property was set, instead of throwing.
        /// </summary>
        public JsonProperty this[string propertyName]
        {
            get
            {
                JsonProperty property = null;

                if (this.mProperty != null && this.mProperty.ContainsKey(propertyName))
                    property = this.mProperty[propertyName];

                return property;
            }

            set
            {
                if (this.mProperty == null)
                    this.mProperty = new Dictionary<string, JsonProperty>(StringComparer.OrdinalIgnoreCase);

                if (this.mProperty.ContainsKey(propertyName))
                    this.mProperty[propertyName] = value;
                else
                    this.mProperty.Add(propertyName, value);
            }
        }

        /// <summary>
        /// Gives null when the property is absent; otherwise the conversion is left to
        /// JsonProperty.GetValue&lt;T&gt;.
        /// </summary>
        public virtual T Properties<T>(string propertyName) where T : class
        {
            JsonProperty property = this[propertyName];
            return property != null ? property.GetValue<T>() : null;
        }

        /// <summary>
        /// Gives null both when nothing was ever set and when every property was removed, never an
        /// empty array.
        /// </summary>
        public string[] GetPropertyNames()
        {
            if (this.mProperty == null)
                return null;

            string[] result = null;

            if (this.mProperty.Count > 0)
            {
                result = new string[this.mProperty.Count];
                this.mProperty.Keys.CopyTo(result, 0);
            }

            return result;
        }

        /// <summary>
        /// Removing the last property leaves an empty dictionary, not null, so IsNull stays false
        /// afterwards.
        /// </summary>
        public JsonProperty RemoveProperty(string propertyName)
        {
            if (this.mProperty != null)
                if (this.mProperty.ContainsKey(propertyName))
                {
                    JsonProperty property = this.mProperty[propertyName];
                    this.mProperty.Remove(propertyName);
                    return property;
                }

            return null;
        }

        public bool IsNull()
        {
            return this.mProperty == null;
        }

        public override string ToString()
        {
            return ToString("");
        }

        /// <summary>
        /// Each entry gets a leading comma and the first one is stripped afterwards: entries a and
        /// b build ,"a":x,"b":y, which becomes {"a":x,"b":y}.
        /// </summary>
        public virtual string ToString(string format)
        {
            if (IsNull())
                return "{}";

            StringBuilder stringBuilder = new StringBuilder();

            foreach (string propertyName in this.mProperty.Keys)
            {
                stringBuilder.Append(",");
                stringBuilder.Append("\"" + propertyName + "\"").Append(":");
                stringBuilder.Append(this.mProperty[propertyName].ToString(format));
            }

            // When all entries were removed nothing is stripped, and the result is "{}".
            if (this.mProperty.Count > 0)
                stringBuilder.Remove(0, 1);

            stringBuilder.Insert(0, "{");
            stringBuilder.Append("}");
            return stringBuilder.ToString();
        }
    }
}
