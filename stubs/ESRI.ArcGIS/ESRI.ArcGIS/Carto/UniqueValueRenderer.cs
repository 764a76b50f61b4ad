// Stand-in for the unique value renderer of ESRI.ArcGIS.Carto: it keeps its fields, delimiter and the
// symbol added for each value; nothing is drawn.
using System.Collections.Generic;
using ESRI.ArcGIS.Display;

namespace ESRI.ArcGIS.Carto
{
    public interface IUniqueValueRenderer
    {
        int FieldCount { get; set; }
        string FieldDelimiter { get; set; }
        int ValueCount { get; }
        string get_Field(int index);
        void set_Field(int index, string field);
        string get_Value(int index);
        ISymbol get_Symbol(string value);
        void AddValue(string value, string heading, ISymbol symbol);
    }

    public class UniqueValueRenderer : IUniqueValueRenderer
    {
        private readonly Dictionary<int, string> fields = new Dictionary<int, string>();
        private readonly List<string> values = new List<string>();
        private readonly Dictionary<string, ISymbol> symbols = new Dictionary<string, ISymbol>();

        public int FieldCount { get; set; }
        public string FieldDelimiter { get; set; } = ",";
        public int ValueCount => values.Count;
        public string get_Field(int index) => fields.TryGetValue(index, out var f) ? f : null;
        public void set_Field(int index, string field) => fields[index] = field;
        public string get_Value(int index) => values[index];
        public ISymbol get_Symbol(string value) => symbols.TryGetValue(value, out var s) ? s : null;

        /// <summary>
        /// The heading argument is not kept here, unlike the ArcObjects renderer, which stores a
        /// heading for each value.
        /// </summary>
        public void AddValue(string value, string heading, ISymbol symbol)
        {
            if (!symbols.ContainsKey(value))
                values.Add(value);
            symbols[value] = symbol;
        }
    }

    public class UniqueValueRendererClass : UniqueValueRenderer { }
}
