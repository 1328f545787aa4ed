/*
 * A worksheet cell named by its WorkSheetColumn, also exposed as Column, with its Row, two
 * description strings, an Updated event and DeActivate.
 */
using System;

using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    public interface IWorkSheetCell : INamedObject<WorkSheetColumn>
    {
        WorkSheetRow Row { get; }

        WorkSheetColumn Column { get; }

        string Description { get; }

        string AddtionalDescription { get; }

        event EventHandler Updated;

        void DeActivate();
    }
}
