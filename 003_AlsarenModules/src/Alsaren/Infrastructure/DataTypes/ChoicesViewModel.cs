using System.Collections.Generic;

namespace Alsaren.Infrastructure.DataTypes
{
    /// <summary>
    /// The choices of a multi-choice message box, laid out in a grid.
    /// </summary>
    public class ChoicesViewModel<T>
    {
        /// <summary>Makes the choices named <paramref name="name"/>.</summary>
        public ChoicesViewModel(string name)
        {
            Name = name;
            Items = new List<T>();
        }

        /// <summary>The name.</summary>
        public string Name { get; private set; }

        /// <summary>Columns of the grid.</summary>
        public int Columns { get; set; }

        /// <summary>Rows of the grid.</summary>
        public int Rows { get; set; }

        /// <summary>The choices.</summary>
        public List<T> Items { get; private set; }

        /// <summary>Replaces the choices.</summary>
        public void UpdateItems(params T[] items)
        {
            Items = new List<T>(items);
        }
    }
}
