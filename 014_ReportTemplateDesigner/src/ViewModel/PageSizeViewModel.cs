/*
 * Wraps an RTPageSize for the page size list, passing its width and height through and giving it a
 * label for display.
 */
using System;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Interfaces;

namespace ReportTemplateDesigner.ViewModel
{
    public class PageSizeViewModel : Alsaren.IUS.Common.Client.ViewModels.ViewModel
    {
        /// <summary>
        /// 给combobox绑定显示名称
        /// </summary>
        public string DisplayName { get; private set; }

        public RTPageSize PageSize { get; }

        public double Width => PageSize.Width;
        public double Height => PageSize.Height;

        public PageSizeViewModel(RTPageSize rtPageSize)
        {
            PageSize = rtPageSize;

            // Only A4 and B5 get a label; any other size leaves DisplayName null.
            if (rtPageSize.Equals(RTPageSize.A4))
            {
                DisplayName = "A4(210x297mm)";
            }

            if (rtPageSize.Equals(RTPageSize.B5))
            {
                DisplayName = "B5(182x257mm)";
            }

        }
    }
}
