/*
 * Base for a cell where a column and a row cross, named by its column when held in named
 * collections. The Description and AddtionalDescription setters call the base class's TryUpdate
 * only when the text actually changes. DeActivate hands over to the subclass, which detaches the
 * cell from its data.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    internal abstract class WorkSheetCell<T> : UpdateObjectBase, IWorkSheetCell, INamedObject<WorkSheetColumn> where T : WorkSheetRow
    {
        private String _description;

        private String _addtionalDescription;

        protected WorkSheetCell(WorkSheetColumn column, WorkSheetRow row)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }
            // The row is cast to T with as, so a row of another type leaves Row null instead of
            // throwing.
            Column = column;
            Row = row as T;
        }

        public T Row
        {
            get;
            private set;
        }

        WorkSheetRow IWorkSheetCell.Row
        {
            get { return Row; }
        }

        public WorkSheetColumn Column
        {
            get;
            private set;
        }

        /// <summary>
        /// The cell's name is its column, so cell collections can be looked up by column.
        /// </summary>
        WorkSheetColumn INamedObject<WorkSheetColumn>.Name
        {
            get { return Column; }
        }

        public String Description
        {
            get { return _description; }
            protected set
            {
                // Assigning the same text again skips TryUpdate.
                if (_description != value)
                {
                    _description = value;
                    TryUpdate();
                }
            }
        }

        public String AddtionalDescription
        {
            get { return _addtionalDescription; }
            protected set
            {
                if (_addtionalDescription != value)
                {
                    _addtionalDescription = value;
                    TryUpdate();
                }
            }
        }

        public void DeActivate()
        {
            OnDeActivate();
        }

        protected abstract void OnDeActivate();
    }
}
