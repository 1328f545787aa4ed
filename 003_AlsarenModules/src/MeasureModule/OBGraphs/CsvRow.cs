/*
 * A CSV row held as a list of field strings, plus its line text.
 */
using System.Collections.Generic;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    internal class CsvRow : List<string>
    {
        public string LineText { get; set; }
    }
}
