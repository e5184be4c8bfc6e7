/*
 * Translates between database field names and customer-facing names, using an XML file that is
 * deserialised into FieldListConfig on every call. Each method runs the same checks in order. A
 * missing file gives msg "-600\t<path>". A deserialisation failure leaves msg as XmlConfigUtil set
 * it. An empty field list gives msg "-500\t<path>". Only after these checks does the lookup run.
 * Failures return an empty string, or null from GetFieldMappingList, so callers can tell errors
 * from results only through msg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Web;

using VCLogWebSDKCommon;

namespace VCLogWebSDK
{
    public class FieldMappingOperator
    {
        /// <summary>
        /// Finds the first entry whose CustomerName equals customFieldName, ignoring case, and
        /// returns its FieldName. Example: "Caller" matches an entry named "caller". If no entry
        /// matches, msg is "-100\t&lt;name&gt;".
        /// </summary>
        public static string GetMappingFieldName(string configFile, string customFieldName, ref string msg)
        {
            msg = string.Empty;
            if (!File.Exists(configFile))
            {
                msg = string.Format("{0}\t{1}", -600, configFile);
                return string.Empty;
            }

            FieldListConfig config = new FieldListConfig();
            if (!XmlConfigUtil.DeserializeConfigObject<FieldListConfig>(ref config, configFile, ref msg))
            {
                return string.Empty;                
            }

            if (config.Fields == null || config.Fields.Count <= 0)
            {
                msg = string.Format("{0}\t{1}", -500, configFile);
                return string.Empty;
            }

            bool nameFind = false;
            string fieldName = string.Empty;
            foreach (FieldMapConfig fieldcfg in config.Fields)
            {
                if (fieldcfg.CustomerName.ToLower() == customFieldName.ToLower())
                {
                    nameFind = true;
                    fieldName = fieldcfg.FieldName;
                    break;
                }
            }
            if (!nameFind)
            {
                msg = string.Format("{0}\t{1}", -100, customFieldName);
                return string.Empty;
            }

            return fieldName;
        }
        
        /// <summary>
        /// The reverse lookup: matches FieldName ignoring case and returns that entry's
        /// CustomerName, with the same "-100" message when nothing matches.
        /// </summary>
        public static string GetCustomerFieldName(string configFile, string fieldName, ref string msg)
        {
            msg = string.Empty;
            if (!File.Exists(configFile))
            {
                msg = string.Format("{0}\t{1}", -600, configFile);
                return string.Empty;
            }

            FieldListConfig config = new FieldListConfig();
            if (!XmlConfigUtil.DeserializeConfigObject<FieldListConfig>(ref config, configFile, ref msg))
            {
                return string.Empty;
            }

            if (config.Fields == null || config.Fields.Count <= 0)
            {
                msg = string.Format("{0}\t{1}", -500, configFile);
                return string.Empty;
            }

            bool nameFind = false;
            string customName = string.Empty;
            foreach (FieldMapConfig fieldcfg in config.Fields)
            {
                if (fieldcfg.FieldName.ToLower() == fieldName.ToLower())
                {
                    nameFind = true;
                    customName = fieldcfg.CustomerName;
                    break;
                }
            }
            if (!nameFind)
            {
                msg = string.Format("{0}\t{1}", -100, fieldName);
                return string.Empty;
            }

            return customName;
        }

        /// <summary>
        /// Returns the FieldName of the first entry, in file order.
        /// </summary>
        public static string GetFirstMappingFieldName(string configFile, ref string msg)
        {
            msg = string.Empty;
            if (!File.Exists(configFile))
            {
                msg = string.Format("{0}\t{1}", -600, configFile);
                return string.Empty;
            }

            FieldListConfig config = new FieldListConfig();
            if (!XmlConfigUtil.DeserializeConfigObject<FieldListConfig>(ref config, configFile, ref msg))
            {
                return string.Empty;
            }

            if (config.Fields == null || config.Fields.Count <= 0)
            {
                msg = string.Format("{0}\t{1}", -500, configFile);
                return string.Empty;
            }

            string fieldName = string.Empty;
            if (config.Fields.Count >= 0)
            {
                // The empty-list check above guarantees at least one entry, so index 0 exists.
                fieldName = config.Fields[0].FieldName;
            }
            else
            {
                msg = string.Format("{0}\t{1}", "NOT FOUND", string.Empty);
            }            

            return fieldName;
        }

        /// <summary>
        /// Returns the Fields list of the deserialised config. The empty list created at the start
        /// is replaced, and null is returned on any failure.
        /// </summary>
        public static List<FieldMapConfig> GetFieldMappingList(string configFile, ref string msg)
        {
            List<FieldMapConfig> list = new List<FieldMapConfig>();

            msg = string.Empty;
            if (!File.Exists(configFile))
            {
                msg = string.Format("{0}\t{1}", -600, configFile);
                return null;
            }

            FieldListConfig config = new FieldListConfig();
            if (!XmlConfigUtil.DeserializeConfigObject<FieldListConfig>(ref config, configFile, ref msg))
            {
                return null;
            }

            if (config.Fields == null || config.Fields.Count <= 0)
            {
                msg = string.Format("{0}\t{1}", -500, configFile);
                return null;
            }

            list = config.Fields;
            return list;
        }
    }
}
