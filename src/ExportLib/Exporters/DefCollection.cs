/*
 * Pairs a type name with a list of objects; the name is fixed at construction, while the list can
 * be replaced.
 */
using System.Collections.Generic;

namespace ExportLib.Exporters
{
    public sealed class DefCollection
    {
        public string TypeName { get; private set; }
        public List<object> Data { get; set; }

        public DefCollection(string typeName, List<object> data)
        {
            TypeName = typeName;
            Data = data;
        }
    }
}
