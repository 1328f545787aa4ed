/*
 * Builds the default "General" measurement folders for three modes: undefined, tissue 3D and EI.
 * Each method creates a new folder section and fills it with items from the shared CreateItem,
 * CreateAreaPerimeter and CreateMultiMethodItem factories. It then sets two folder attributes: a
 * semicolon-separated list of working item names and the name of the default item. The methods
 * share no state, so they can be called in any order.
 */
using System.Text;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using System;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        #region ItemsConfiguration

        private partial class ItemsConfiguration
        {
            /// <summary>
            /// Builds a folder with a single Distance item, derives its working list from the
            /// folder's children and makes Distance the default.
            /// </summary>
            private MeasureMetaSection CreateUnDefinedDefualtFolder()
            {
                MeasureMetaSection folder = new MeasureMetaSection("General", MeasureSectionType.Folder);

                folder.Add(CreateItem("Distance", MeasureTypes.Distance, null, null, null, null, null, null, null, null, null, null, false, null, null, null, null));

                // post set
                StringBuilder bulder = new StringBuilder();
                // Names are appended with no separator, so with the single Distance child the
                // working list is exactly "Distance".
                foreach (MeasureMetaSection section in folder)
                {
                    bulder.Append(section.Name);
                }

                folder.Attributes[MeasureParam.WorkingItemsKey] = bulder.ToString();
                folder.Attributes[MeasureParam.DefaultItemKey] = "Distance";

                return folder;
            }

            /// <summary>
            /// Adds four items but hard-codes only Distance and Volume as working items, so
            /// Perimeter and Area are in the folder without being in the working list.
            /// </summary>
            private MeasureMetaSection CreateTissue3DDefualtFolder()
            {
                MeasureMetaSection folder = new MeasureMetaSection("General", MeasureSectionType.Folder);
                folder.Add(CreateItem("Distance", MeasureTypes.Distance, null, null, null, null, null, null, null, null, null, null, false, null, null, null, null));
                folder.Add(CreateAreaPerimeter("Perimeter", MeasureTypes.AreaPerimeter, null, null, null, null, "Perimeter", null, null, false));
                folder.Add(CreateAreaPerimeter("Area", MeasureTypes.AreaPerimeter, null, null, null, null, "Area", null, null, false));
                // Volume offers six semicolon-separated methods, and "AreaStraightLine", one of
                // them, is passed in an argument position that the EI folder's Volume item leaves
                // null.
                folder.Add(CreateMultiMethodItem("Volume", MeasureTypes.Volume, "L;Ellipse;LW;LWH;AreaStraightLine;AreaPerimeterTrace", null, null, null, null, null, "AreaStraightLine", null));

                // post set
                folder.Attributes[MeasureParam.WorkingItemsKey] = "Distance;Volume";
                // The default item name has to match the name of an added item, here Volume.
                folder.Attributes[MeasureParam.DefaultItemKey] = "Volume";

                return folder;
            }

            /// <summary>
            /// Builds the EI folder with nine items and derives its working list from all of them
            /// after they have been added.
            /// </summary>
            private MeasureMetaSection CreateEIDefualtFolder()
            {
                MeasureMetaSection folder = new MeasureMetaSection("General", MeasureSectionType.Folder);

                folder.Add(CreateItem("StrainRatio", MeasureTypes.StrainRatio, null, null, null, null, null, null, null, null, null, null, false, null, null, null, null));
                folder.Add(CreateItem("Distance", MeasureTypes.Distance, null, null, null, null, null, null, null, null, "D", null, false, null, null, null, null));
                folder.Add(CreateItem("Depth", MeasureTypes.Depth, null, null, null, null, null, null, null, null, null, null, false, null, null, null, null));
                folder.Add(CreateMultiMethodItem("Curve Length", MeasureTypes.CurveLength, "Spline;Trace;Polygon", null, null, null, null, "Curve", null, null));
                folder.Add(CreateAreaPerimeter("Perimeter", MeasureTypes.AreaPerimeter, null, null, null, null, "Perimeter", null, null, false));
                folder.Add(CreateAreaPerimeter("Area", MeasureTypes.AreaPerimeter, null, null, null, null, "Area", null, null, false));
                folder.Add(CreateMultiMethodItem("Volume", MeasureTypes.Volume, "L;Ellipse;LW;LWH;AreaStraightLine;AreaPerimeterTrace", null, null, null, null, null, null, null));
                folder.Add(CreateItem("Angle", MeasureTypes.Angle, null, null, null, null, null, null, null, null, null, null, false, null, null, null, null));
                folder.Add(CreateMultiMethodItem("A/B Ratio", MeasureTypes.AbRatio, "Area;Diam", null, null, null, null, null, null, null));

                // post set
                StringBuilder bulder = new StringBuilder();
                // Each name is followed by ';', giving "StrainRatio;Distance;Depth;…;A/B Ratio;"
                // before trimming.
                foreach (MeasureMetaSection section in folder)
                {
                    bulder.Append(section.Name);
                    bulder.Append(';');
                }

                // TrimEnd removes the trailing separator, and a folder with no children would give
                // an empty string.
                folder.Attributes[MeasureParam.WorkingItemsKey] = bulder.ToString().TrimEnd(';');
                // StrainRatio is the default and is also the first item added.
                folder.Attributes[MeasureParam.DefaultItemKey] = "StrainRatio";

                return folder;
            }


        }
        #endregion
    }
}
