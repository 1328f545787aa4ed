using System.Windows;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// A body mark shown on an image: its picture, name and category, and where its probe mark sits.
    /// </summary>
    public class BodyPattern : IAdorner, IAdornerEntry
    {
        /// <summary>Makes a body mark.</summary>
        public BodyPattern(string imagePath, string name, string category)
        {
            ImagePath = imagePath;
            Name = name;
            Category = category;
        }

        /// <summary>The location that means "no customised location".</summary>
        public static readonly Point InvalidLocation = new Point(double.NaN, double.NaN);

        /// <summary>The picture file.</summary>
        public string ImagePath { get; set; }

        /// <summary>The mark's name.</summary>
        public string Name { get; set; }

        /// <summary>Its category.</summary>
        public string Category { get; set; }

        /// <summary>Where the user moved the body mark, or <see cref="InvalidLocation"/>.</summary>
        public Point CustomizedLocation { get; set; } = InvalidLocation;

        /// <summary>True when the mark came from a saved image.</summary>
        public bool IsReplayed { get; set; }

        /// <summary>Horizontal position of the probe mark, as a fraction of the picture.</summary>
        public double MarkX { get; set; }

        /// <summary>Vertical position of the probe mark, as a fraction of the picture.</summary>
        public double MarkY { get; set; }

        /// <summary>Angle of the probe mark in degrees.</summary>
        public double MarkAngle { get; set; }
    }
}
