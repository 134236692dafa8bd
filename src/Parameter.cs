using System.Xml.Serialization;
using System.Data;

namespace VALRELIO.Services.GSqlWraper
{
    /// <summary>
    /// One parameter definition as read from XML; all values arrive as attributes.
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// name=参数名; //对应 Oracle存储过程的参数名
        /// </summary>
        [XmlAttribute("name")]
        public string Name;
        /// <summary>
        /// value=参数默认值;
        /// </summary>
        [XmlAttribute("value")]
        public string Value;
        /// <summary>
        /// DateType=参数在数据库中的类型（不是.NET中的类型）
        /// </summary>
        [XmlAttribute("dbtype")]
        public DbType DateType;
        /// <summary>
        /// direction=参数的方向
        /// </summary>
        [XmlAttribute("direction")]
        public ParameterDirection ParameterDirection;
    }
}
