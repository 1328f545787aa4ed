/*
 * Static helpers for ultrasound measurements: ellipse perimeter and area, sphere, ellipsoid and
 * box-style volumes, stenosis, slope, and heart rate. They also cover Doppler-spectrum statistics,
 * computed from velocity lists or traced (time, velocity) points, and thickness statistics.
 * Pressure gradients throughout use 4 × (v × 0.01)², so velocities are scaled by 0.01 before
 * squaring. Perimeter relies on the private EllipseCircum iteration. The five-output VTI overload
 * calls Pressure for each point, and StatisticsThickness calls StandardDeviation. The geometric
 * methods return 0 for near-zero input. The list-based Doppler methods return NaN for null or
 * empty input. The three read-only coefficients are shared values for callers to pass into the
 * four-argument Volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Utilities;
using Point = System.Windows.Point;

namespace Alsaren.Modules.MeasureModule.Formulas
{
    internal static class GeneralFormulas
    {
        /// <summary>
        /// Callers pass one of these as the coefficient in Volume(d1, d2, d3, coefficient);
        /// VolumeCofficient is π/6.
        /// </summary>
        public static readonly double BladderVolumeCoefficient = 0.7;
        public static readonly double VolumeCofficient = Math.PI/6;
        public static readonly double ThyroidVolumeCoefficient = 0.479;

        /// <summary>
        /// 求椭圆的周长
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        public static float Perimeter(double d1, double d2)
        {
            double value = 0;
            // Perimeter returns 0 when either diameter is within 0.000001 of zero.
            if (!NumericTools.AlmostEquals(d1, 0, 0.000001) && !NumericTools.AlmostEquals(d2, 0, 0.000001))
            {
                if (NumericTools.AlmostEquals(d1, d2, 0.000001))
                {
                    // Equal diameters are treated as a circle. Example: 2 and 2 give 2π ≈ 6.283.
                    value = d1*Math.PI;
                }
                else if (d1 < 0.001*d2)
                {
                    // d1 近似等于 0
                    value = 2*d2;
                }
                else if (d2 < 0.001*d1)
                {
                    // d2 近似等于 0
                    value = 2*d1;
                }
                else
                {
                    // p and q are the larger and smaller semi-axes, whatever the argument order.
                    double p = d1 > d2 ? d1/2 : d2/2;
                    double q = d1 < d2 ? d1/2 : d2/2;
                    if (p < 0.0001)
                    {
                        value = 0;
                    }
                    else
                    {
                        // ecc is the eccentricity and k is 1 − ecc², which equals (q/p)².
                        // EllipseCircum's result is then scaled by 4p.
                        double ecc = Math.Sqrt(p*p - q*q)/p;
                        double k = 1 - ecc*ecc;
                        value = 4*p*EllipseCircum(Math.Sqrt(k), k);
                    }
                }
            }
            return (float) value;
        }

        /// <summary>
        /// 计算椭圆周长
        /// </summary>
        /// <param name="qc"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private static double EllipseCircum(double qc, double b)
        {
            // Each pass updates the running terms and stops once q changes by less than 0.03%
            // relative to its previous value. After 1000 passes without converging, the method
            // logs a message and returns 0, which makes Perimeter return 0.
            int count = 0;
            double cat = 1;
            double p;
            double x;
            double e;
            double sumN = 1;
            double q;
            e = qc;
            q = 1.0;
            while (true)
            {
                count++;
                if (count >= 1000)
                {
                    Logger.ForceWriteLine("EllipseCircum: jump to loop when count >= 1000");
                    return 0;
                }
                p = cat;
                cat += b/sumN;
                x = e/sumN;
                b += p*x;
                b += b;
                sumN = x + sumN;
                x = q;
                q += qc;
                // x holds q from before this pass, so the test compares the old q with the current
                // qc.
                if (Math.Abs(x - qc) <= x*0.0003)
                {
                    break;
                }
                qc = Math.Sqrt(e);
                qc += qc;
                e = qc*q;
            }

            return 1.5707963267949*(b + cat*q)/(q*(q + sumN));
        }


        /// <summary>
        /// 求椭圆面积
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        public static float Area(double d1, double d2)
        {
            double value = 0;
            if (!NumericTools.AlmostEquals(d1, 0, 0.000001) && !NumericTools.AlmostEquals(d2, 0, 0.000001))
            {
                // Area follows the same 1000:1 rule as Perimeter, but a flattened ellipse gets 0
                // area instead of a line length.
                if (d1 < 0.001*d2 || d2 < 0.001*d1)
                {
                    value = 0;
                }
                else
                {
                    // π/4 × d1 × d2; for example, 2 and 4 give 2π ≈ 6.283.
                    value = 0.25*d1*d2*Math.PI;
                }
            }
            return (float) value;
        }

        public static float Volume(double d)
        {
            double value = 0;
            if (!NumericTools.AlmostEquals(d, 0, 0.000001))
            {
                // Sphere volume from a diameter; for example, 2 gives 8π/6 ≈ 4.19.
                value = Math.Pow(d, 3)*Math.PI/6;
            }
            return (float) value;
        }

        public static float Volume(double d1, double d2)
        {
            double value = 0;
            if (!NumericTools.AlmostEquals(d1, 0, 0.000001) && !NumericTools.AlmostEquals(d2, 0, 0.000001))
            {
                // The larger diameter is squared. Example: d1 4 and d2 2 give 16 × 2 × π/6 ≈ 33.5,
                // whichever argument order is used.
                if (d1 > d2)
                {
                    value = d1*d1*d2*Math.PI/6;
                }
                else
                {
                    value = d1*d2*d2*Math.PI/6;
                }
            }
            return (float) value;
        }

        public static float Volume(double d1, double d2, double d3, double coefficient)
        {
            double value = 0;
            if (!NumericTools.AlmostEquals(d1, 0, 0.000001) && !NumericTools.AlmostEquals(d2, 0, 0.000001)
                && !NumericTools.AlmostEquals(d3, 0, 0.000001))
            {
                // Any of the three diameters near zero gives 0. The coefficient is applied
                // unchanged.
                value = d1*d2*d3*coefficient;
            }
            return (float) value;
        }

        //Stenosis = (1－X下限/X上限)*100
        public static float Stenosis(double d1, double d2)
        {
            double lower;
            double upper;
            // Sorting the pair makes the ratio at most 1. Example: 2 and 8 give (1 − 0.25) × 100 =
            // 75.
            if (d1 > d2)
            {
                lower = d2;
                upper = d1;
            }
            else
            {
                lower = d1;
                upper = d2;
            }
            return (float) (1 - lower/upper)*100;
        }

        public static float Slope(Point p1, Point p2)
        {
            // The sign follows the Y change only, because the X distance is an absolute value;
            // equal X values produce an infinite or NaN slope.
            double v = p2.Y - p1.Y;
            double t = Math.Abs(p2.X - p1.X);
            return (float) (v/t);
        }

        /// <summary>
        /// 计算心率
        /// </summary>
        /// <param name="heartCycle">心动周期数</param>
        /// <param name="timeSpan">心动周期总时间</param>
        /// <returns></returns>
        public static float HR(int heartCycle, double timeSpan)
        {
            // Example: 2 cycles over 1.6 give 120 / 1.6 = 75. heartCycle × 60 is computed in int
            // before the division.
            return (float) Math.Round(heartCycle*60/timeSpan, 0);
        }

        /// <summary>
        /// TAV (cm/s) = mean velocity during the cardiac cycle
        /// </summary>
        /// <param name="velocities">血流速</param>
        public static float AverageVelocity(IList<double> velocities)
        {
            if (velocities == null || velocities.Count == 0)
            {
                return float.NaN;
            }
            // Averaging happens before Math.Abs, so positive and negative samples cancel each
            // other first.
            return (float) Math.Abs(velocities.Average());
        }

        /// <summary>
        /// PS
        /// </summary>
        public static float PS(IList<double> velocities)
        {
            if (velocities == null || velocities.Count == 0)
            {
                return float.NaN;
            }
            // Starting from 0, this keeps the signed sample with the largest magnitude; a list of
            // zeros returns 0.
            double max = 0;
            foreach (double data in velocities)
            {
                if (Math.Abs(data) > Math.Abs(max))
                {
                    max = data;
                }
            }
            return (float) max;
        }

        /// <summary>
        /// ED (cm/s) = minimum velocity during the cardiac cycle
        /// </summary>
        /// <param name="velocities">血流速</param>
        public static float VelocityMin(IList<double> velocities)
        {
            if (velocities == null || velocities.Count == 0)
            {
                return float.NaN;
            }
            // Keeps the signed sample closest to zero. For example, {−5, 3, 8} returns 3.
            double max = Double.MaxValue;
            foreach (double data in velocities)
            {
                if (Math.Abs(data) < Math.Abs(max))
                {
                    max = data;
                }
            }
            return (float) max;
        }

        /// <summary>
        /// PI = (PS – ED) / TAmax
        /// </summary>
        public static float PI(double ps, double md_ed, double tamax)
        {
            return (float) ((ps - md_ed)/tamax);
        }

        /// <summary>
        /// RI = (PS - ED) / PS
        /// </summary>
        public static float RI(double ps, double md_ed)
        {
            // Both values are made positive first. Example: PS 100 and ED 20 give 0.8. An ED
            // magnitude above PS gives a negative ratio, which is returned as NaN.
            ps = Math.Abs(ps);
            md_ed = Math.Abs(md_ed);
            double value = ((ps - md_ed)/ps);
            if (value < 0)
            {
                return float.NaN;
            }
            return (float) value;
        }

        /// <summary>
        /// Volume of flow = A1 * TAmean
        /// </summary>
        /// <param name="flowArea"></param>
        /// <param name="tamean"></param>
        /// <returns></returns>
        public static float FlowVolTAMEAN(float flowArea, float tamean)
        {
            return (float) (flowArea*tamean);
        }

        /// <summary>
        /// Volume of flow = [A1]x TAmax x k
        /// </summary>
        /// <param name="flowArea"></param>
        /// <param name="tamean"></param>
        /// <param name="coefficient"></param>
        /// <returns></returns>
        public static float FlowVolTAMAX(float flowArea, float tamean, double coefficient)
        {
            // Coefficients outside 0.50–1.00, inclusive, return NaN. The absolute value of tamean
            // keeps the volume non-negative.
            if (coefficient < 0.50d || coefficient > 1.00d)
            {
                return float.NaN;
            }
            return (float) (flowArea*Math.Abs(tamean)*coefficient);
        }

        /// <summary>
        /// Volume of flow 的校正系数
        /// </summary>
        /// <param name="angleCorrection">The angle correction in radians, as the caller passes it.</param>
        /// <returns></returns>
        public static float FlowVolCoefficient(float angleCorrection)
        {
            // The angle is in radians, as Math.Cos takes it, so this range check compares radians
            // with -60..60.
            if (angleCorrection < -60f || angleCorrection > 60)
            {
                return float.NaN;
            }
            // An angle of 0 gives 0.57, and the value grows as the cosine shrinks.
            return (float) (0.57/Math.Cos(angleCorrection));
        }

        /// <summary>
        /// 平均压差
        /// MG，平均跨瓣压差。跨瓣压差计算公式采用简化Bernoulli方程，
        /// 并用每个追踪点计算出来的压差值取平均，mmHg
        /// 4*mean(v. ^2) (cm/sec)
        /// </summary>
        public static float MeanPG(IList<double> velocities)
        {
            if (velocities == null || velocities.Count == 0)
            {
                return float.NaN;
            }
            // Each sample is scaled by 0.01, squared, and multiplied by 4, and the results are
            // averaged. For example, a sample of 200 contributes 16.
            return (float) (4*velocities.Average(x => Math.Pow(x*0.01, 2)));
        }

        /// <summary>
        /// MPG，最大跨瓣压差通过连续波频谱测得的最大流速（m/sec）绝对差值
        /// 血流速度（m/sec） 压差（mmHg）
        /// 1 4
        /// 2 16
        /// 3 36
        /// 4 64
        /// 5 100
        /// 6 144
        /// </summary>
        public static float MaxPG(double v1, double v2)
        {
            // Example: 300 and 100 give 4 × |9 − 1| = 32, independent of argument order.
            return (float) (4*Math.Abs(Math.Pow(v1*0.01, 2) - Math.Pow(v2*0.01, 2)));
        }

        /// <summary>
        /// 每搏量
        /// </summary>
        public static float SV_Diam(double diam, double vti)
        {
            // Circular area π d² / 4 from the diameter, times vti.
            return (float) (Math.PI*Math.Pow(diam, 2)*vti/4.0);
        }

        /// <summary>
        /// TI的意义是指血流速度与曲线所成的封闭面积，意义是在一个心动周期中血流流过的距离，单位是厘米。
        ///
        /// 积分公式
        /// </summary>
        public static float VTI(IList<Point> tracePoints)
        {
            if (tracePoints == null || tracePoints.Count == 0)
            {
                return float.NaN;
            }
            // This is a trapezoid sum over adjacent points. A single point gives 0. Example: (0,
            // 10), (0.1, 20), (0.2, 10) give 1.5 + 1.5 = 3.
            int count = tracePoints.Count - 1;
            double area = 0.0;
            for (int i = 0; i < count; i++)
            {
                double y = Math.Abs(tracePoints[i].Y + tracePoints[i + 1].Y)/2.0;
                double x = Math.Abs(tracePoints[i].X - tracePoints[i + 1].X);
                area += y*x;
            }
            return (float) area;
        }

        /// <summary>
        /// TI的意义是指血流速度与曲线所成的封闭面积，意义是在一个心动周期中血流流过的距离，单位是厘米。
        /// </summary>
        /// <param name="tracePoints">一组追踪点</param>
        /// <param name="tiEnv">计算出的TiEnv值</param>
        /// <param name="timeAveragedVelocity">计算出的TAV值</param>
        /// <param name="pv">计算出的PV值</param>
        /// <param name="meanPG">计算出的MeanPG值</param>
        /// <returns>VTI值</returns>
        public static float VTI(IList<Point> tracePoints, out float tiEnv, out float timeAveragedVelocity, out float pv,
                                out float meanPG)
        {
            // The out values are set first so they are assigned even on the NaN return. tiEnv and
            // pv start at 0, and the averages start at NaN.
            tiEnv = 0f;
            timeAveragedVelocity = float.NaN;
            pv = 0f;
            meanPG = float.NaN;
            if (tracePoints == null || tracePoints.Count == 0)
            {
                return float.NaN;
            }
            int count = tracePoints.Count - 1;
            double area = 0;
            double x1 = 0; // 最小X轴
            double x2 = 0; // 最大X轴
            double sum = 0;

            double pressure = 0;
            for (int i = 0; i < count; i++)
            {
                Point currentPoint = tracePoints[i];
                Point nextPoint = tracePoints[i + 1];
                // The check reads only the current point, so the last point is checked separately
                // after the loop.
                if (Math.Abs(pv) < Math.Abs(currentPoint.Y))
                {
                    // 找到最大的X轴对应的Y值即为PV值
                    pv = (float) currentPoint.Y;
                }
                double meanYValue = Math.Abs(currentPoint.Y + nextPoint.Y)/2.0;
                double xValue = Math.Abs(currentPoint.X - nextPoint.X);
                sum += meanYValue;
                area += meanYValue*xValue;
                pressure += Pressure(currentPoint.Y);
                if (i == 0)
                {
                    x1 = currentPoint.X;
                    x2 = nextPoint.X;
                }
                else
                {
                    // The first pass seeds the range from both of its points; later passes only
                    // need the next point, because the current one was already seen.
                    x1 = Math.Min(x1, nextPoint.X);
                    x2 = Math.Max(x2, nextPoint.X);
                }
            }
            // 相对于前面使用 for 循环执行的 count-1 次的量而这里 +=，因此根据数学的对称分布这里要将其补上。
            pressure += Pressure(tracePoints[count].Y);
            if (Math.Abs(pv) < Math.Abs(tracePoints[count].Y))
            {
                // 找到最大的X轴对应的Y值即为PV值
                pv = (float) tracePoints[count].Y;
            }
            // meanPG averages over every point. timeAveragedVelocity averages segment heights over
            // count segments, so a single point gives 0/0, which is NaN.
            meanPG = (float) (pressure/tracePoints.Count);
            timeAveragedVelocity = (float) (sum/count);
            tiEnv = (float) Math.Abs(x2 - x1);
            return (float) area;
        }

        public static float TiEnv(IEnumerable<Point> tracePoints)
        {
            if (tracePoints == null)
            {
                return float.NaN;
            }
            // The sentinels stay in place when the sequence is empty, which the check below turns
            // into NaN.
            double x1 = Double.MaxValue; // 最小X轴
            double x2 = Double.MinValue; // 最大X轴
            foreach (Point point in tracePoints)
            {
                x1 = Math.Min(x1, point.X);
                x2 = Math.Max(x2, point.X);
            }
            if (NumericTools.AlmostEquals(x1, Double.MaxValue, 0.000001) ||
                NumericTools.AlmostEquals(x2, Double.MinValue, 0.000001))
            {
                return float.NaN;
            }
            return (float) Math.Abs(x2 - x1);
        }

        /// <summary>
        /// 计算一个点的压力值
        /// </summary>
        /// <param name="v">Y轴速度</param>
        /// <returns></returns>
        public static float Pressure(double v)
        {
            // Example: 250 gives 4 × 2.5² = 25.
            return (float) (4*Math.Pow(v*0.01, 2));
        }

        /// <summary>
        /// 统计超声对象的厚度
        /// </summary>
        /// <param name="thicknessList">厚度值</param>
        /// <param name="max">厚度值最大值</param>
        /// <param name="min">厚度值最小值</param>
        /// <param name="average">厚度值平均值</param>
        /// <param name="variance">
        ///标准差= 方差的算术平方根（根号下（求出的方差）），统计学中最常用来作为
        ///反应总体内部个体离散程度的指标。在教育学中，常用以表示一个分数分布中
        ///的各分数偏离平均分数（即M）的情况，S越大，表示这一分组中的各分数越分散。
        /// </param>
        /// <returns>若有厚度值，则返回 true，否则返回 false</returns>
        public static bool StatisticsThickness(List<float> thicknessList, out float max, out float min, out float average,
                                               out float variance)
        {
            max = 0f;
            min = 0f;
            average = 0f;
            variance = 0f;
            // At least two values are required. Otherwise every output stays 0 and the method
            // returns false.
            if (thicknessList != null && thicknessList.Count > 1)
            {
                max = thicknessList[0];
                min = thicknessList[1];
                float sum = 0f; // 计算所有值的和，以求平均值
                // variance receives StandardDeviation's result, which is the square root of the
                // mean squared deviation.
                variance = StandardDeviation(thicknessList);
                foreach (float data in thicknessList)
                {
                    if (data > max)
                    {
                        max = data;
                    }
                    else if (data < min)
                    {
                        min = data;
                    }
                    sum += data;
                }
                average = sum/thicknessList.Count;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 计算标准差
        /// </summary>
        /// <param name="thickness">厚度值</param>
        /// <returns>厚度值标准差</returns>
        private static float StandardDeviation(IList<float> thickness)
        {
            float value = 0f; // 标准差值
            if (thickness != null && thickness.Count > 0)
            {
                double sum = 0;
                for (int i = 0; i < thickness.Count; i++)
                {
                    sum += thickness[i];
                }
                // The mean is accumulated in double and then narrowed to float. The final division
                // uses Count, not Count − 1, and an empty list gives 0.
                float avg = (float) (sum/thickness.Count); //厚度平均值
                foreach (float data in thickness)
                {
                    value += (float) Math.Pow(data - avg, 2);
                }
                value = (float) Math.Sqrt(value/thickness.Count);
            }
            return value;
        }
    }
}
