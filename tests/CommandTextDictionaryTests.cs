/*
 * Checks that a CommandTextDictionary read from XML finds sql entries by db and key. It also
 * checks that each entry's parameters element carries over as a named Parameter with its value,
 * DateType and direction.
 */
using System.Data;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace VALRELIO.Services.GSqlWraper.Tests
{
    public class CommandTextDictionaryTests
    {
        [Fact]
        public void Catalog_ReadFromXml_FindsCommandsAsDbDotKeyIgnoringCase()
        {
            // CDATA keeps the < in the WHERE clause as text instead of markup. The second entry
            // has no db attribute.
            const string xml = @"<CommandTextDictionary>
  <sql db=""shop"" key=""GetUser""><parameters name="":id"" value=""7"" dbtype=""Int32"" direction=""InputOutput"" /><![CDATA[SELECT name FROM users WHERE id < :id]]></sql>
  <sql key=""CountUsers"">SELECT COUNT(*) FROM users</sql>
</CommandTextDictionary>";
            CommandTextDictionary catalog = (CommandTextDictionary)new XmlSerializer(typeof(CommandTextDictionary)).Deserialize(new StringReader(xml));

            // The lookup key differs in case from the declared db and key, so a match requires
            // case-insensitive lookup.
            CommandText getUser = catalog["SHOP.getuser"];
            Assert.Equal("SELECT name FROM users WHERE id < :id", getUser.SqlString);
            Parameter id = getUser.Parameters[":id"];
            Assert.Equal("7", id.Value);
            Assert.Equal(DbType.Int32, id.DateType);
            Assert.Equal(ParameterDirection.InputOutput, id.ParameterDirection);
            // An entry without db is looked up with nothing before the dot.
            Assert.Equal("SELECT COUNT(*) FROM users", catalog[".CountUsers"].SqlString);
        }
    }
}
