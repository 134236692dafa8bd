/*
 * Maps one sql XML element to a statement: the db and key attributes identify it, a parameters
 * child holds its parameters, and the element text is the SQL.
 */
using System.Xml.Serialization;

namespace VALRELIO.Services.GSqlWraper
{
    [XmlType("sql")]
    public class CommandText
    {
        public CommandText()
        {
            // Keeps Parameters non-null when the XML has no parameters element.
            this.Parameters = new Parameters();
        }

        /// <summary>
        /// 数据源名称
        /// </summary>
        [XmlAttribute("db")]
        public string InitialCatalog;
        /// <summary>
        /// 存储过程或SQL语句的文件名
        /// </summary>
        [XmlAttribute("key")]
        public string Key;
        /// <summary>
        /// 参数集合
        /// </summary>
        [XmlElement("parameters")]
        public Parameters Parameters;
        /// <summary>
        /// SQL语句本身，XML节点的值，如果含有SQL语句中的大小于号，需要进行转义或放在CDATA中。
        /// </summary>
        [XmlText]
        public string SqlString;
    }
}
