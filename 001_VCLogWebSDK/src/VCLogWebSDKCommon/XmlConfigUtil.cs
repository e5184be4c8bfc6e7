/*
 * Loads an XML file into an object of type T with XmlSerializer, returning false and putting the
 * file path and the error text in msg instead of throwing.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace VCLogWebSDKCommon
{
    public class XmlConfigUtil
    {
        public static bool DeserializeConfigObject<T>(ref T config, string configFile, ref string msg)
        {
            msg = string.Empty;
            try
            {
                using (FileStream stream = File.OpenRead(configFile))
                {
                    config = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
                return true;
            }
            catch (Exception ex)
            {
                // XmlSerializer wraps parse errors in an outer exception, so the inner message is
                // preferred; config is assigned only after a successful read.
                msg = string.Format("{0}\t{1}", configFile, ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                return false;
            }
        }
    }
}
