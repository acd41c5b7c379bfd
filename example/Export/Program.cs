/*
 * Builds one definition collection per listed type and prints them all as one indented JSON array.
 * Read loads a sheet's bytes and treats the first row as field names. It then fills a fresh
 * instance for each later row, handling every cell in one of three ways: empty handling, ranging,
 * or the composite converter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ConcreteSharedLogic.src.Items;
using ExportLib;
using ExportLib.ConversionHandlers;
using ExportLib.Exporters;
using Newtonsoft.Json;
using SharedLogic.ConcreteSharedLogic.src.Items;

/// <summary>
/// Reads two definition sheets of its own (tab-separated, beside this program, each named by its
/// type's GooglePageRef) by their file:// addresses through SpreadsheetLoader, turns each row into
/// a definition with ExportLib's converters, empty-cell and range attributes, and prints them as
/// the game's Def/Export.json holds them.
/// </summary>
public static class Program
{
    private static readonly IValueConverter Converter = new CompositeConverter(new BoolConverter(), new EnumConverter(),
        new DictionaryConverter(new DigitsConverter(), new DefaultTypeConverter()), new ArrayConverter(new DefaultTypeConverter()),
        new DigitsConverter(), new DefaultTypeConverter());

    public static void Main()
    {
        var collections = new[] { typeof(BlockDiceDef), typeof(QuestConfig) }.Select(Read).ToArray();
        Console.WriteLine(JsonConvert.SerializeObject(collections, Formatting.Indented));
    }

    private static DefCollection Read(Type type)
    {
        var sheet = new Uri(new Uri(AppContext.BaseDirectory), type.GetAttributeValue((GooglePageRef p) => p.Name) + ".tsv").AbsoluteUri;
        Console.WriteLine("Sheet " + sheet);
        new SpreadsheetLoader().Load(sheet, out byte[] bytes);
        // Trimming trailing newlines keeps an empty last row from being read; any '\r' stays
        // inside the row's last cell.
        var rows = Encoding.UTF8.GetString(bytes).TrimEnd('\n').Split('\n').Select(r => r.Split('\t')).ToArray();

        var definitions = new List<object>();
        // Row 0 is the header; each later row becomes one definition.
        foreach (var row in rows.Skip(1))
        {
            var definition = Activator.CreateInstance(type);
            for (var i = 0; i < row.Length; i++)
            {
                // Cell i goes to the public field named by header cell i; a header name with no
                // such field gives null here.
                var field = type.GetField(rows[0][i]);
                if (row[i] == string.Empty)
                {
                    // NewIfEmpty wins over DefaultIfEmpty when both attributes could apply.
                    field.SetValue(definition, Attribute.IsDefined(field, typeof(NewIfEmpty))
                        ? Activator.CreateInstance(field.FieldType) : field.GetFieldAttributeValue((DefaultIfEmpty d) => d.DefaultValue));
                }
                else if (field.CanRangeFieldByAttribute())
                {
                    field.SetValue(definition, row[i].RangeIfNumeric(field));
                }
                else
                {
                    Converter.Convert(row[i], field, definition);
                }
            }
            definitions.Add(definition);
        }
        // The collection is labelled with the type's full name.
        return new DefCollection(type.FullName, definitions);
    }
}
