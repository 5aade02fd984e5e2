/*
 * Reads a CSV text asset into rows of a data class through CsvHelper. Each column is matched by
 * its header to the constructor parameter of the same name, so every table's header row names
 * the parameters of its Ref class's constructor; extra columns are ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CsvHelper.Configuration;
using UnityEngine;

public static class CsvReader
{
    public static void ProcessCsvRecords<T>(TextAsset textAsset, Action<IEnumerable<T>> onRecords)
    {
        var config = new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            // Only constructor parameters are mapped, not the classes' fields or properties.
            MemberTypes = MemberTypes.None,
        };
        List<T> records;
        using (var reader = new StringReader(textAsset.text))
        using (var csv = new CsvHelper.CsvReader(reader, config))
        {
            records = csv.GetRecords<T>().ToList();
        }
        onRecords?.Invoke(records);
    }
}
