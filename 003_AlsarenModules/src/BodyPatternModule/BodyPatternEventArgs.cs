/*
 * Carries a chosen body pattern and an optional category as event data; the category is fixed at
 * construction, while the selected pattern can be replaced later.
 */
using System;

namespace Alsaren.Modules.BodyPatternModule
{
    public class BodyPatternEventArgs : EventArgs
    {
        public string Category { get; private set; }

        public BodyPatternInfo SelectedBodyPattern { get; set; }

        public BodyPatternEventArgs(BodyPatternInfo selectedBodyPatern, string category = null)
        {
            this.SelectedBodyPattern = selectedBodyPatern;
            Category = category;
        }
    }
}
