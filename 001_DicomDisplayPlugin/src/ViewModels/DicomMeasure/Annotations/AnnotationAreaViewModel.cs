/*
 * Keeps AnnotationItemCollection in step with the annotation features held by the measure manager.
 * Activation attaches OnAnnotationAdornersChanged to the manager's feature-collection event, and
 * DoDispose detaches it. On each event, a removed feature's matching shape view model is disposed
 * and removed on the main dispatcher. Added ellipse, arrow and text features each get a new shape
 * view model, but only while the area is active.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;
using Alsaren.IUS.Common.Args;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    public class AnnotationAreaViewModel : MearsureAreaViewModelBase
    {
        #region new property

        /// <summary>
        /// 标注元素集合
        /// </summary>
        public ObservableCollection<AnnotationItemShapeViewModel> AnnotationItemCollection { get; private set; }

        #endregion

        #region private member

        /// <summary>
        /// Used only for its MainDispatcher, on which removals are applied.
        /// </summary>
        private readonly IUiManager _uiManager;

        private readonly IDicomMeasureManager _dicomMeasureManager; //Dicom测量管理单例

        #endregion

        /// <summary>
        /// Both managers come from the application-wide AppManager. The collection starts empty and
        /// is filled only by change events seen after activation.
        /// </summary>
        public AnnotationAreaViewModel()
        {
            _uiManager = AppManager.Instance.GetManager<IUiManager>(); 
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            AnnotationItemCollection = new ObservableCollection<AnnotationItemShapeViewModel>();  
        }

        #region override methods

        //激活时
        protected override void OnActiveChanged(bool value)
        {
            // The handler stays on while inactive, so removals still dispose their shapes; it comes
            // off first here so a second activation does not add it twice, and at dispose.
            if (value)
            {
                _dicomMeasureManager.DicomMeasureFeatureCollectionChanged -= OnAnnotationAdornersChanged;
                _dicomMeasureManager.DicomMeasureFeatureCollectionChanged += OnAnnotationAdornersChanged;
            }
        }

        /// <summary>
        /// Removals are handled before additions, so an event carrying both first drops the old
        /// shapes and then, if active, builds the new ones.
        /// </summary>
        private void OnAnnotationAdornersChanged(object sender, CollectionChangedArgs<IDicomItemFeature> e)
        {
            if (e.RemovedItems != null)
            {
                // Invoke blocks until the delegate has run on the main dispatcher, so the
                // collection is changed there and the handler continues only afterwards.
                _uiManager.MainDispatcher.Invoke(() =>
                {
                    foreach (var annotationAdornerFeature in e.RemovedItems)
                    {
                        // The casts to object force a reference comparison, so a shape matches
                        // only the feature instance it was built from. A removed feature with no
                        // shape, such as one added while inactive, is skipped.
                        var existItem = AnnotationItemCollection.FirstOrDefault(v => (object)v.DicomFeature == (object)annotationAdornerFeature);
                        if (existItem != null)
                        {
                            existItem.Dispose();
                            AnnotationItemCollection.Remove(existItem);
                        }
                    }
                });
            }

            if (e.AddedItems != null)
            {
                // Additions seen while inactive are dropped, and no shape is created for them
                // later.
                if (!IsActive)
                {
                    return;
                }

                foreach (var item in e.AddedItems)
                {
                    AnnotationItemShapeViewModel viewModel = null;

                    // The type chain checks ellipse, then arrow, then text. Any other feature
                    // type, such as a measurement line, leaves viewModel null and is not added.
                    var feature = item as AnnotationEllipseItemFeature;//椭圆标注
                    if (feature != null)
                    {
                        viewModel = new AnnotationEllipseItemViewModel(feature);
                    }
                    else
                    {
                        var annotationArrowItemFeature = item as AnnotationArrowItemFeature;//箭头标注
                        if (annotationArrowItemFeature != null)
                        {
                            viewModel = new AnnotationArrowItemViewModel(annotationArrowItemFeature);
                        }
                        else
                        {
                            var annotationTextItemFeature = item as AnnotationTextItemFeature;//文字标注
                            if (annotationTextItemFeature != null)
                            {
                                viewModel = new AnnotationTextItemViewModel(annotationTextItemFeature);
                            }
                        }
                    }
                  
                    if (viewModel != null)
                    {
                        AnnotationItemCollection.Add(viewModel);
                    }
                }
            }
        }
        #endregion

        #region override methods

        /// <summary>
        /// Detaches the change handler that activation attached, then lets the base class finish
        /// disposing. The shapes in the collection are not disposed here.
        /// </summary>
        protected override void DoDispose()
        {
            if (_dicomMeasureManager != null)
            {
                _dicomMeasureManager.DicomMeasureFeatureCollectionChanged -= OnAnnotationAdornersChanged;
            }
            base.DoDispose();
        }
        #endregion
    }
}
