/*
 * Builds a Word report from a template and a JSON file of values. Each template element whose tag
 * name appears in the values gets a value converted according to the element's type, and the
 * filled report is then generated and saved. Image values are file paths resolved against the
 * folder of the values file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportGenerator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace miviVel.Examples
{
    /// <summary>
    /// report &lt;template.json&gt; &lt;values.json&gt; &lt;out.docx&gt;: loads a report template, fills a
    /// report with the values (a JSON object of tag name to value: text, a date, a list of
    /// choices, or image file paths), generates the Word document and saves it.
    /// </summary>
    internal static class ReportExample
    {
        /// <summary>
        /// Runs the example.
        /// </summary>
        internal static int Run(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: report <template.json> <values.json> <out.docx>");
                return 1;
            }

            // The cast yields null when Load's result is not a ReportTemplateDocument, so the
            // template error is printed and the run exits with 1.
            var template = ReportTemplateDocument.Load(args[0]) as ReportTemplateDocument;
            if (template == null)
            {
                Console.WriteLine("cannot read template " + args[0]);
                return 1;
            }

            var values = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(args[1]));
            var reportInfo = new ReportInfo { Template = template };
            // Elements without a tag, or whose tag name has no entry in the values, are left out
            // of ElementValues; value names that match no element are ignored.
            foreach (var element in template.GetAllElements().Where(e => e.Tag != null && values.ContainsKey(e.Tag.Name)))
            {
                reportInfo.ElementValues[element.Tag] = ToValue(element, values[element.Tag.Name], Path.GetDirectoryName(Path.GetFullPath(args[1])));
            }

            ReportWordDocumentManager.GetGenerateWordDocument(reportInfo).Save(args[2]);
            Console.WriteLine("wrote " + args[2] + " (" + reportInfo.ElementValues.Count + " values)");
            return 0;
        }

        private static IElementValue ToValue(IElement element, JToken value, string folder)
        {
            // A single string becomes a one-item list, so image elements accept either one path or
            // an array of paths; for example "a.png" gives ["a.png"].
            var images = value.Type == JTokenType.Array ? value.Values<string>() : new[] { (string)value };
            switch (element)
            {
                case DateTimeElement _:
                    return new DateTimeElementValue((DateTime)value);
                case MultiSelected _:
                case MultiSelectedVertical _:
                    return new StringListElementValue(value.Values<string>().Select(v => new TextElementValue(v)));
                case InputImage _:
                case InputImageList _:
                case AtlasElement _:
                    var list = images.Select(p => (IImageElementValue)new BufferImageValue(File.ReadAllBytes(Path.Combine(folder, p)))).ToList();
                    // A single InputImage keeps only the first loaded image, while the list
                    // element kinds keep all of them.
                    return element is InputImage ? list[0] : new ImageListElementValue(list);
                default:
                    // Any other element type takes the JSON value as text.
                    return new TextElementValue((string)value);
            }
        }
    }
}
