/*
 * Converts between three shapes of field data: a flat JSON object, a List<Field> of key, type and
 * value, and a DataTable. GetFieldList parses JSON through JsonObject into Fields.
 * GetFieldListList turns each DataTable row into a Field list, typed by column type.
 * GetListFieldString writes a Field list back out as a JSON object string. Each method catches
 * exceptions and reports them in msg, returning null or an empty string.
 */
using System;
using System.Collections.Generic;
using VCLogWebSDK.Model;
using System.Data;

namespace VCLogWebSDK
{
    public class FieldOperator
    {
        /// <summary>
        /// Only checks that the text starts with "{" and ends with "}", so leading or trailing
        /// whitespace is rejected as invalid. An object with no properties yields an empty list,
        /// not null.
        /// </summary>
        public static List<Field> GetFieldList(string json, ref String msg)
        {
            msg = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(json))
                {
                    msg = string.Format("Json string is null or empty.");
                    return null;
                }
                if (!json.StartsWith("{") || !json.EndsWith("}"))
                {
                    msg = string.Format("Json string invalid.");
                    return null;
                }
                JsonObject x = new JsonObject(json);
                string[] keys = x.GetPropertyNames();
                List<Field> list = new List<Field>();
                if (keys == null || keys.Length <= 0)
                {
                    return list;
                }

                foreach (string key in keys)
                {
                    JsonProperty val = x[key];
                    Field f = new Field();
                    f.Key = key;
                    // A number keeps its JsonProperty as the value, so its text is written back
                    // unchanged. A string or bool becomes trimmed text. Any other kind, such as a
                    // nested object or array, keeps its JsonProperty and leaves Type unassigned.
                    switch (val.Type)
                    {
                        case JsonPropertyType.Number:
                            f.Type = FieldType.Numeric;
                            f.Value = val;
                            break;
                        case JsonPropertyType.String:
                        case JsonPropertyType.Bool:
                            f.Type = FieldType.String;
                            // Trim strips every leading and trailing quote character, so "\"abc\""
                            // becomes abc. Bools are typed String, so GetListFieldString writes
                            // true back out as "true".
                            f.Value = val.ToString().Trim(new char[] { '\'', '"' });
                            break;
                        default:
                            f.Value = val;
                            break;
                    }
                    list.Add(f);
                }

                return list;   
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return null;
            }
        }

        //collection from the datatable.
        public static List<List<Field>> GetFieldListList(DataTable dtData, ref string msg)
        {
            msg = string.Empty;
            try
            {
                if (dtData == null)
                {
                    msg = string.Format("DateTable is null.");
                    return null;
                }
                

                List<Field> clmnKeys = new List<Field>();             
                foreach (DataColumn clmn in dtData.Columns)
                {
                    Field f = new Field();
                    f.Key = clmn.ColumnName;
                    
                    FieldType fType = FieldType.String ;
                    if (clmn.DataType == typeof(System.Decimal) ||
                        clmn.DataType == typeof(System.Int16) ||
                        clmn.DataType == typeof(System.Int32) ||
                        clmn.DataType == typeof(System.Int64))
                    {
                        fType = FieldType.Numeric;
                    }
                    f.Type = fType;
                    
                    clmnKeys.Add(f);                           
                }
                List<List<Field>> list = new List<List<Field>>();                
                foreach (DataRow dr in dtData.Rows)
                {
                    List<Field> listTemp = new List<Field>();
                    foreach (Field fx in clmnKeys)
                    {
                        Field f = new Field();
                        f.Key = fx.Key;
                        f.Type = fx.Type;
                        // Each row gets fresh Field objects copied from the column template. A
                        // database null is stored as DBNull.Value.
                        f.Value = dr[fx.Key];
                        listTemp.Add(f);
                    }
                    list.Add(listTemp);
                }
                return list;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Appends "key":value, for each field, then drops the trailing comma. A non-numeric value
        /// has its backslashes and double quotes escaped and is then quoted. A numeric value is
        /// written raw. Example: a Numeric field a=5 and a String field b=x"y give
        /// {"a":5,"b":"x\"y"}. A null Value throws, so the method returns an empty string with msg
        /// set.
        /// </summary>
        public static string GetListFieldString(List<Field> listField, ref string msg)
        {
            msg = string.Empty;
            try
            {
                string strField = string.Empty;
                strField += "{";
                foreach (Field f in listField)
                {
                    string key = f.Key;
                    string value = f.Value.ToString();
                    if (f.Type != FieldType.Numeric)
                    {
                        value = "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                    }
                    strField += string.Format("\"{0}\":{1},", key, value);
                }
                // A length over 1 means at least one pair was written, so the last character is a
                // comma. An empty list therefore yields "{}".
                if (strField.Length > 1)
                {
                    strField = strField.Substring(0, strField.Length - 1);
                }                
                strField += "}";
                return strField;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return string.Empty;
            }
        }
        
    }
}
