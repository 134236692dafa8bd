/*
 * Parameter entries keyed by Name, compared case-sensitively, unlike CommandTextDictionary's keys.
 */
using System.Collections.ObjectModel;

namespace VALRELIO.Services.GSqlWraper
{
    public class Parameters : KeyedCollection<string, Parameter>
    {
        protected override string GetKeyForItem(Parameter item)
        {
            return item.Name;
        }
    }
}
