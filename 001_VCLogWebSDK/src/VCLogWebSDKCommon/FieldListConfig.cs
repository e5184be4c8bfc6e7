using System.Collections.Generic;
using System.Xml.Serialization;

namespace VCLogWebSDKCommon
{
    /// <summary>
    /// 字段映射文件: &lt;FieldListConfig&gt;&lt;Fields&gt;&lt;FieldMapConfig FieldName="" CustomerName="" FieldType=""/&gt;...
    /// </summary>
    public class FieldListConfig
    {
        public List<FieldMapConfig> Fields { get; set; }
    }

    public class FieldMapConfig
    {
        //数据库字段名
        [XmlAttribute]
        public string FieldName { get; set; }

        //客户字段名
        [XmlAttribute]
        public string CustomerName { get; set; }

        //字段类型, 如 numeric, string
        [XmlAttribute]
        public string FieldType { get; set; }
    }
}
