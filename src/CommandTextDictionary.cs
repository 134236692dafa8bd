/*
 * Holds CommandText entries keyed by catalog and key, looked up without regard to case.
 */
using System;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace VALRELIO.Services.GSqlWraper
{
    [Serializable]
    [XmlRoot("CommandTextDictionary")]
    public class CommandTextDictionary : KeyedCollection<string, CommandText>
    {
        public CommandTextDictionary() : base(StringComparer.OrdinalIgnoreCase) { }

        protected override string GetKeyForItem(CommandText item)
        {
            // A null catalog yields a leading dot, e.g. key GetUser gives ".GetUser"; two entries
            // whose combined keys match make Add throw.
            return (item.InitialCatalog ?? "") + "." + item.Key;
        }
    }
}
