/*
 * Central measurement contract. It holds the current tool item, the cursor helper, the feature
 * manager, the settings, the standard line, and the lists of measure and annotation tools. Mouse
 * input enters through MouseActionChanged, which returns a bool. Changes to features and to
 * results are raised as CollectionChangedArgs events.
 */
using System;
using System.Collections.Generic;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations;
using Alsaren.IUS.Common.Args;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    public interface IDicomMeasureManager
    {
        #region 属性
        StandardLine StandardLine { get; }

        /// <summary>
        /// 是否启动测量
        /// </summary>
        bool IsMeasureRunning { get; set; }
        /// <summary>
        /// 记录当前
        /// </summary>
        IDicomToolItem CurrentDicomToolItem { get; set; }

        IDicomMeasureAuxiliaryItem CurrentAuxiliaryItem { get; }
        DicomFeaturesManager DicomFeaturesManager { get; }

        IMeasurDicomSettings MeasurDicomSettings { get; }

        IReadOnlyList<DicomMeasureToolItem> DicomMeasureItems { get; }
        IReadOnlyList<IAnnotationToolItem> AnnotationToollItems { get; }
        #endregion 属性
        #region 方法
        /// <summary>
        /// IsActive is paired with the IsActiveChanged event declared below.
        /// </summary>
        bool IsActive { get; set; }
        event EventHandler<CollectionChangedArgs<IDicomItemFeature>> DicomMeasureFeatureCollectionChanged;
        event EventHandler IsActiveChanged;
        event EventHandler<CollectionChangedArgs<ResultsNode>> DicomOnMeasuredResultsChanged;
        event EventHandler CurrentDicomToolItemChanged;
        /// <summary>
        /// Takes the line value together with its unit text.
        /// </summary>
        void SaveStandardLine(double lineValue, string unit);

        /// <summary>
        /// 鼠标行为发生变化
        /// </summary>
        /// <param name="args"></param>
        bool MouseActionChanged(MouseActionArgs args);

        /// <summary>
        /// isUndoAll defaults to false when omitted.
        /// </summary>
        void Undo(bool isUndoAll = false);
        #endregion 方法
    }

    /// <summary>
    /// The three pointer phases; MouseActionChanged and IDicomToolItem.Execute both receive mouse
    /// input as MouseActionArgs.
    /// </summary>
    public enum MouseActionEnum
    {
        MouseDown,
        MouseMove,
        MouseUp
    }
}
