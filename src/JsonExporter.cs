/*
 * Serializes work items to indented JSON, asks the user where to save, writes the file and
 * confirms the export.
 */
using BrataVan.Commands.CountAllWorks.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;


public class JsonExporter
{

    public string ExportDataToJson(List<ModelRevitElementForService> items)
    {
        // Only these four members are kept, in an anonymous type, so the JSON property names are
        // exactly Id, Level, Code and VolumePerUnit.
        var simplifiedItems = items.Select(item => new
        {
            item.Id,
            item.Level,
            item.Code,
            item.VolumePerUnit
        });

        string jsonString = JsonConvert.SerializeObject(simplifiedItems, Newtonsoft.Json.Formatting.Indented);

        // Display SaveFileDialog
        var saveFileDialog = new SaveFileDialog
        {
            Filter = "JSON Files|*.json",
            DefaultExt = ".json",
            Title = "Export to JSON",
            FileName = "data.json"
        };

        // ShowDialog returns a nullable bool, and cancelling gives false, so nothing is written.
        // The JSON text is still returned in that case.
        if (saveFileDialog.ShowDialog() == true)
        {
            File.WriteAllText(saveFileDialog.FileName, jsonString);
            MessageBox.Show("Data exported to JSON successfully.", "Export to JSON", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        return jsonString;
    }
}
