/*
 * Drives the DICOM measuring area: mouse actions from the display area are passed to the measure
 * manager, and DicomAdorners is kept in step with the manager's feature collection, with one
 * adorner view model per measurement or annotation feature. Activation attaches handlers for
 * collection changes and for changes of the current tool item. Deactivation shows the system
 * cursor, calls Undo(true) on the manager and detaches both handlers. A finished standard line
 * also hands its pixel length to the standard line and opens the pixel-spacing settings page. The
 * manager's IsActive follows this area's active state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems;
using DicomDisplayPlugin.Managers.DicomMeasure.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations;
using DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Results;
using Alsaren.IUS.Common.Args;
using Alsaren.IUS.Common.Utilities;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Areas
{
    /// <summary>
    /// 测距Dicom区域ViewModel
    /// </summary>
    public class MearsureDicomAreaViewModel : MearsureAreaViewModelBase
    {
        #region new property
       
        /// <summary>
        /// 测量图像列表
        /// </summary>
        public ObservableCollection<IDicomAdornerViewModel> DicomAdorners { get; set; }

        /// <summary>
        /// Starts true. OnCurrentMearsureItemChanged sets it false only while the area is active
        /// and a tool item is current.
        /// </summary>
        private bool _showSystemCursor = true;
        /// <summary>
        /// 是否显示系统光标
        /// </summary>
        public bool ShowSystemCursor
        {
            get { return _showSystemCursor; }
            set
            {
                _showSystemCursor = value;
                OnPropertyChanged(() => ShowSystemCursor);
            }
        } 

        #endregion

        #region private member

        /// <summary>
        /// Every mouse action and every feature change in this area passes through this manager.
        /// </summary>
        private readonly IDicomMeasureManager _dicomMeasureManager;//Dicom测量管理类

        private readonly IUiManager _uiManager;
 
        #endregion

        /// <summary>
        /// 构造器 
        /// </summary>
        public MearsureDicomAreaViewModel()
        {
            ShowSystemCursor = true;
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            // The collection starts empty, and adorners are added only for features that appear
            // while the area is active.
            DicomAdorners = new ObservableCollection<IDicomAdornerViewModel>();
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~MearsureDicomAreaViewModel()
        {
            Dispose();
        }

        #region protected method

        //DisplayArea区域鼠标按下事件
        public override void MouseDownMearsure(MouseActionArgs args)
        {
            //鼠标事件
            var result = _dicomMeasureManager.MouseActionChanged(args);
            
            // The manager's return value is checked first. The area reacts only when the manager
            // reports the action as handled and the current tool item holds a feature with
            // Finished status, so an unfinished or unhandled click does nothing here.
            if (result && _dicomMeasureManager.CurrentDicomToolItem.Feature != null
                && _dicomMeasureManager.CurrentDicomToolItem.Status == MeasureDrawingStatus.Finished)//当前测距项完成
            {
                // Only the standard line tool is acted on; other finished tools need nothing
                // further from this area.
                if (_dicomMeasureManager.CurrentDicomToolItem is DicomStandardLineToolItem)//当前为标准线工具
                {
                    var feature = _dicomMeasureManager.CurrentDicomToolItem.Feature as DicomStandardLineFeature;
                    if (feature != null)
                    {  
                        // The pixel length is stored before the settings page opens, so the
                        // standard line already holds the new length when the page appears.
                        _dicomMeasureManager.StandardLine.SetPixelLength(feature.PixelLength);  
                        ShowMeasureDicomSettingWindow();//弹出像素间距设置窗口
                    }
                }
            }
        }

        /// <summary>
        /// Dicom区域鼠标Move
        /// </summary>
        /// <param name="args"></param>
        public override void MouseMoveMearsure(MouseActionArgs args)
        {
            // The results of move and up actions are ignored, so only a mouse-down can lead to the
            // standard-line follow-up.
            _dicomMeasureManager.MouseActionChanged(args);
        }

        /// <summary>
        /// Dicom区域鼠标Up
        /// </summary>
        /// <param name="args"></param>
        public override void MouseUpMearsure(MouseActionArgs args)
        {
            _dicomMeasureManager.MouseActionChanged(args);
        }

        /// <summary>
        /// On activation both handlers are attached. On deactivation the cursor is reset and undo
        /// runs before the handlers come off.
        /// </summary>
        protected override void OnActiveChanged(bool value)
        {
            if (value)
            {
                _dicomMeasureManager.DicomMeasureFeatureCollectionChanged += OnDicomMeasureFeatureCollectionChanged;
                _dicomMeasureManager.CurrentDicomToolItemChanged += OnCurrentMearsureItemChanged;  
            }
            else
            {
                ShowSystemCursor = true;
                // Undo(true) runs while the collection handler is still attached, so any
                // collection change it raises still reaches
                // OnDicomMeasureFeatureCollectionChanged.
                _dicomMeasureManager.Undo(true); 
                _dicomMeasureManager.CurrentDicomToolItemChanged -= OnCurrentMearsureItemChanged;
                _dicomMeasureManager.DicomMeasureFeatureCollectionChanged -= OnDicomMeasureFeatureCollectionChanged;
            }
            // This is set last in both branches, so the manager sees the new state only after the
            // handlers have been attached or detached.
            _dicomMeasureManager.IsActive = value;
        }
         
        #endregion

        #region private method

        private void ShowMeasureDicomSettingWindow()
        {
            // A new MeasureDicomSettingViewModel is created for every finished standard line. The
            // UI manager is fetched again here instead of using _uiManager.
            AppManager.Instance.GetManager<IUiManager>().ShowPageAsync<IMeasureDicomSettingViewModel>(new MeasureDicomSettingViewModel(), false, true, null);
        }

        private void OnCurrentMearsureItemChanged(object sender, EventArgs e)
        {
            // A sender that is not an IDicomMeasureManager changes nothing. For example, selecting
            // a tool while active sets ShowSystemCursor to false, and clearing the tool, or any
            // change while inactive, sets it back to true.
            var mgr = sender as IDicomMeasureManager;
            if (mgr != null)
            {
                if (IsActive && mgr.CurrentDicomToolItem != null)
                {
                    ShowSystemCursor = false;
                }
                else
                {
                    ShowSystemCursor = true;
                }
            }
        }

        /// <summary>
        /// Removed features are matched by Id, not by reference, so any feature object with the
        /// same Id removes the adorner. Removal runs synchronously on the main dispatcher, while
        /// additions run on the calling thread.
        /// </summary>
        private void OnDicomMeasureFeatureCollectionChanged(object sender, CollectionChangedArgs<IDicomItemFeature> e)
        {
            if (e.RemovedItems != null)
            {
                _uiManager.MainDispatcher.Invoke(() =>
                {
                    foreach (var dicomMeasureFeature in e.RemovedItems)
                    {
                        // A removed feature with no adorner, for example one added while inactive,
                        // is skipped.
                        var adorner = DicomAdorners.FirstOrDefault(v => v.DicomFeature.Id == dicomMeasureFeature.Id);
                        if (adorner != null)
                        {
                            adorner.Dispose();
                            DicomAdorners.Remove(adorner);
                        }
                    }
                });
            }

            if (e.AddedItems != null)
            {
                // Additions seen while inactive are dropped and never get an adorner later.
                if (!IsActive)
                {
                    return;
                }

                foreach (var item in e.AddedItems)
                {
                    // The measurement chain checks straight line, standard line, trace area, trace
                    // line, then angle line, which is shown by the polyline view model. Unmatched
                    // types add nothing here.
                    var dicomStraightLineFeature = item as DicomStraightLineFeature;//直线
                    if (dicomStraightLineFeature != null)
                    {
                        DicomAdorners.Add(new MeasureDicomStraightLineViewModel(dicomStraightLineFeature));
                    }
                    else
                    {
                        var dicomStandardLineFeature = item as DicomStandardLineFeature;//标准线
                        if (dicomStandardLineFeature != null)
                        {
                            DicomAdorners.Add(new MeasureDicomStandardLineViewModel(dicomStandardLineFeature));
                        }
                        else
                        {
                            var dicomTraceAreaFeature = item as DicomTraceAreaFeature;//追踪区域
                            if (dicomTraceAreaFeature != null)
                            {
                                DicomAdorners.Add(new MeasureDicomTraceAreaViewModel(dicomTraceAreaFeature));
                            }
                            else
                            {
                                var dicomTraceLineFeature = item as DicomTraceLineFeature;//追踪线
                                if (dicomTraceLineFeature != null)
                                {
                                    DicomAdorners.Add(new MeasureDicomTraceLineViewModel(dicomTraceLineFeature));
                                }
                                else
                                {
                                    var dicomAngleLineFeature = item as DicomAngleLineFeature;//角度线
                                    if (dicomAngleLineFeature != null)
                                    {
                                        DicomAdorners.Add(new MeasureDicomPolylineViewModel(dicomAngleLineFeature));
                                    }
                                }
                            }
                        }
                    }

                    // The annotation chain runs for every item, whether or not the measurement
                    // chain above added an adorner. It uses the same ellipse, arrow and text view
                    // models as the annotation area.
                    var feature = item as AnnotationEllipseItemFeature;//椭圆标注
                    if (feature != null)
                    {
                        DicomAdorners.Add(new AnnotationEllipseItemViewModel(feature));
                    }
                    else
                    {
                        var annotationArrowItemFeature = item as AnnotationArrowItemFeature;//箭头标注
                        if (annotationArrowItemFeature != null)
                        {
                            DicomAdorners.Add(new AnnotationArrowItemViewModel(annotationArrowItemFeature));
                        }
                        else
                        {
                            var annotationTextItemFeature = item as AnnotationTextItemFeature;//文字标注
                            if (annotationTextItemFeature != null)
                            {
                                DicomAdorners.Add(new AnnotationTextItemViewModel(annotationTextItemFeature));
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region override methods

        /// <summary>
        /// Each adorner is disposed but left in the collection. Then only the feature-collection
        /// handler is detached before the base class disposes.
        /// </summary>
        protected override void DoDispose()
        {
            foreach (var item in DicomAdorners)
            {
                item.Dispose();
            }

            if (_dicomMeasureManager != null)
            {
                _dicomMeasureManager.DicomMeasureFeatureCollectionChanged -= OnDicomMeasureFeatureCollectionChanged;
            }
            
            base.DoDispose();
        }

        #endregion
    }  
}
