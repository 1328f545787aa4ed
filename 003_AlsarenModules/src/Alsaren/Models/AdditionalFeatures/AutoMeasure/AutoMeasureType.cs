/*
 * Geometry kinds for auto-measure output and the IMT wall selection.
 */
namespace Alsaren.Models.AdditionalFeatures.AutoMeasure
{
	public enum AutoMeasureGeometryType
	{
		Trace,
		Ellipse,
		StraightLine,
		Lines
	}

	public enum IMTType
	{
		Post = 1,
		Ant = 2,
		Both = 3,
		Invalid = 0
	}
}
