/*
 * Coordinates interactive measuring and annotation on a DICOM image. Mouse actions go to the
 * current tool item, and the features it produces are added to a shared notification list. Each
 * change to that list is mirrored into a results-node list and an undo history. Removing a feature
 * drops its results node and records an Add undo entry, while a finished drawing records a Remove
 * entry. Undo replays those entries against the same list, and PushUndoItem records nothing while
 * the undo status is Pop, which keeps replays out of the history. Saving the standard line
 * recalibrates pixel spacing, stores it for the current exam and recomputes the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems;
using DicomDisplayPlugin.Manager;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Args;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    public class DicomMeasureManager : IDicomMeasureManager
    {
        #region Events

        /// <summary>
        /// Raised for every change to the feature list, before the results nodes are synchronized.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<IDicomItemFeature>> DicomMeasureFeatureCollectionChanged;

        public event EventHandler<CollectionChangedArgs<ResultsNode>> DicomOnMeasuredResultsChanged;

        public event EventHandler CurrentDicomToolItemChanged;

        public event EventHandler CurrentAuxiliaryItemChanged;

        public event EventHandler IsActiveChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Holds a DicomFeatureNode for each DicomMeasureFeature in the feature list, matched by
        /// feature Id and kept in step by OnDicomMeasureFeatureCollectionChanged.
        /// </summary>
        private readonly NotificationList<ResultsNode> _resultsNodes;

        private readonly NotificationList<IDicomItemFeature> _dicomMeasureFeatures;

        private bool _isActive;

        private IDicomToolItem _currentDicomToolItem;

        private IDicomMeasureAuxiliaryItem _currentAuxiliaryItem;

        /// <summary>
        /// Shared auxiliary items that are reused across tool switches: the line item for drawing
        /// tools and the eraser item for the annotation eraser.
        /// </summary>
        private readonly IDicomMeasureAuxiliaryItem _defaultAuxiliaryItem;

        private readonly IDicomMeasureAuxiliaryItem _defaultEraserItem;

        private bool _isMeasureRunning;

        #endregion

        #region Properties

        public IReadOnlyList<IAnnotationToolItem> AnnotationToollItems { get; }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }

            set
            {
                // Any change also clears the current tool item, which finishes that tool and
                // detaches its status handler.
                if (_isActive != value)
                {
                    _isActive = value;
                    OnIsActiveChanged();
                    CurrentDicomToolItem = null;
                }
            }
        }

        private IDicomUndoManager DicomUndoManager { get; }

        public IDicomToolItem CurrentDicomToolItem
        {
            get
            {
                return _currentDicomToolItem;
            }

            set
            {
                // The old tool is finished and unsubscribed before the field changes; then the new
                // tool gets its auxiliary item and is subscribed. Assigning the same instance
                // again does nothing, so the handler is not attached a second time.
                if (_currentDicomToolItem != value)
                {
                    OnCurrentMearsureItemChanging();
                    _currentDicomToolItem = value;
                    OnCurrentMearsureItemChanged();
                }
            }
        }

        public IDicomMeasureAuxiliaryItem CurrentAuxiliaryItem
        {
            get
            {
                return _currentAuxiliaryItem;
            }

            set
            {
                if (_currentAuxiliaryItem != value)
                {
                    _currentAuxiliaryItem = value;
                    OnCurrentAuxiliaryItemChanged();
                }
            }
        }

        public IMeasurDicomSettings MeasurDicomSettings { get; }

        public IReadOnlyList<DicomMeasureToolItem> DicomMeasureItems { get; }

        public DicomFeaturesManager DicomFeaturesManager { get; }

        public StandardLine StandardLine { get; set; }

        public bool IsMeasureRunning
        {
            get
            {
                return _isMeasureRunning;
            }

            set
            {
                if (_isMeasureRunning != value)
                {
                    _isMeasureRunning = value;
                    OnIsActiveChanged();
                }
            }
        }

        #endregion

        #region Constructors

        public DicomMeasureManager()
        {
            MeasurDicomSettings = new MeasurDicomSettings();

            _defaultAuxiliaryItem = new DicomMeasureAuxiliaryLineFeature(MeasurDicomSettings);
            _defaultEraserItem = new DicomMeasureEraserFeature();
            // Each notification list is built with the handler that forwards its changes. The
            // feature list is then shared with DicomFeaturesManager, so both managers edit one
            // collection.
            _resultsNodes = new NotificationList<ResultsNode>(OnDicomOnMeasuredResultsChanged);
            _dicomMeasureFeatures = new NotificationList<IDicomItemFeature>(OnDicomMeasureFeatureCollectionChanged);
            DicomFeaturesManager = new DicomFeaturesManager(_dicomMeasureFeatures);
            DicomUndoManager = new DicomUndoManager();

            AnnotationToollItems = new List<IAnnotationToolItem>()
            {
                new AnnotationEraserToolItem(),
                new AnnotationArrowToolItem(),
                new AnnotationTextToolItem()
            };

            DicomMeasureItems = new List<DicomMeasureToolItem>()
            {
                new DicomStraightLineToolItem(),
                new DicomAngleLineToolItem(),
                new DicomTraceAreaToolItem(),
                new DicomTraceLineToolItem()
            };

            Initialize();
        }

        #endregion

        #region Private methods
        
        private void Initialize()
        {
            // Starts with centimeters as the calibration unit; SaveStandardLine compares each
            // incoming unit against this value.
            StandardLine = new StandardLine
            {
                Name = "TestStandardLine",
                StrokeThickness = 2,
                MearsureUnit = MearsureUnit.cm,
            };
        }

        #endregion

        #region Event handlers

        protected virtual void OnIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, null);
        }

        protected virtual void OnDicomOnMeasuredResultsChanged(object sender, CollectionChangedArgs<ResultsNode> e)
        {
            DicomOnMeasuredResultsChanged?.Invoke(this, e);
        }

        protected virtual void OnDicomMeasureFeatureCollectionChanged(object sender, CollectionChangedArgs<IDicomItemFeature> e)
        {
            DicomMeasureFeatureCollectionChanged?.Invoke(this, e);

            // Synchronize DicomMeasureFeatures and ResultsNodes

            if (e.RemovedItems != null)
            {
                // A removed feature gets an Add undo entry so that undo can put it back, and its
                // results node is looked up by Id and removed.
                foreach (var feature in e.RemovedItems)
                {
                    PushUndoItem(UndoItemStatus.Add, feature);

                    var node = _resultsNodes.FirstOrDefault(v => v.DicomMeasureFeature.Id == feature.Id);

                    _resultsNodes.Remove(node);
                }
            }

            if (e.AddedItems != null)
            {
                foreach (var item in e.AddedItems)
                {
                    // Standard-line features get no results node. The return ends the handler, so
                    // any items after such a feature in the same change are not processed.
                    if (item is DicomStandardLineFeature)
                    {
                        return;
                    }

                    // Only measure features get results nodes; annotation features live only in
                    // the feature list.
                    if (item is DicomMeasureFeature feature)
                    {
                        _resultsNodes.Add(new DicomFeatureNode(feature.BriefName, feature));
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Recalibrates from a line drawn on the image whose real length is physicsLength in the
        /// given unit. A new unit, or a spacing change larger than 0.0001, triggers a recompute of
        /// every results node.
        /// </summary>
        public void SaveStandardLine(double physicsLength, string unit)
        {
            bool isRebuildResultValeu = false;

            // A string that Enum.Parse cannot read throws here, before any state has changed.
            var parsedUnit = (MearsureUnit)Enum.Parse(typeof(MearsureUnit), unit);

            if (parsedUnit != StandardLine.MearsureUnit)
            {
                StandardLine.MearsureUnit = parsedUnit;
                isRebuildResultValeu = true;
            }

            // Spacing per pixel is the length in millimeters divided by the line's pixel length,
            // rounded to four places, and both axes get the same value. Example: GetMillimeters
            // returning 50 with CurrentPixelLength 200 gives deltaX = deltaY = 0.25.
            double deltaX = Math.Round(StandardLine.GetMillimeters(physicsLength, StandardLine.MearsureUnit) / StandardLine.CurrentPixelLength, 4);
            double deltaY = Math.Round(StandardLine.GetMillimeters(physicsLength, StandardLine.MearsureUnit) / StandardLine.CurrentPixelLength, 4);

            // The tolerance matches the rounding, so entering the same length again leaves spacing
            // and storage untouched; a unit change alone still triggers recomputation.
            if (Math.Abs(deltaX - StandardLine.CurrentPixelSpacing.PhysicalDeltaX) > 0.0001
                || Math.Abs(deltaY - StandardLine.CurrentPixelSpacing.PhysicalDeltaY) > 0.0001)
            {
                StandardLine.SetPixelSpacing(new PixelSpacing(deltaX, deltaY));

                var dicomMeasureLocalDataManager = AppManager.Instance.GetManager<IDicomLocalDataManager>();

                var vidChannelManage = AppManager.Instance.GetManager<DicomDisplayPlugin.Common.Interfaces.IVidChannelManager>();
                var currentDisplayChannel = vidChannelManage.CurrentDisplayChannel;
                var examData = currentDisplayChannel?.ExamData;

                // Persisting requires a display channel with exam data and a non-empty Id;
                // otherwise the new spacing is applied in memory only.
                if (examData != null)
                {
                    var examRecordId = examData.ExamRecordId;
                    var currentDicomID = examData.Id;

                    if(!string.IsNullOrEmpty(currentDicomID))
                    {
                        var data = new LocalDicomMeasureInfo(currentDicomID, examRecordId, deltaX, deltaY);
                        dicomMeasureLocalDataManager.Store(data);
                    }
                }

                StandardLine.IsNeedSetPixelSpacing = false;
                StandardLine.LastInputPhysicsLength = physicsLength;
                isRebuildResultValeu = true;
            }

            // Recomputes each result so the displayed values use the new unit or spacing.
            if (isRebuildResultValeu)
            {
                _resultsNodes.ForEach(v =>
                {
                    v.DicomMeasureFeature.ReResultValue();
                });
            }
        }

        public void Undo(bool isUndoAll = false)
        {
            // Ends any drawing in progress before touching the history, then undoes one step or
            // clears everything.
            if (CurrentDicomToolItem != null)
            {
                if (CurrentDicomToolItem.Status != MeasureDrawingStatus.Finished)
                {
                    CurrentDicomToolItem.Status = MeasureDrawingStatus.Finished;
                }
            }

            if (!isUndoAll)
            {
                UndoSingleItem();
            }
            else
            {
                UndoAllItem();
            }
        }

        /// <summary>
        /// Skips recording while the undo status is Pop, so list changes caused by undo replay do
        /// not re-enter the history. Empty or whitespace-only text annotations are not recorded,
        /// which matches OnDrawingStatusChanged deleting them. The entry holds what Clone returns
        /// rather than the live feature, and a null clone records nothing.
        /// </summary>
        private void PushUndoItem(UndoItemStatus status, IDicomItemFeature feature)
        {
            if (DicomUndoManager.CurrentUndoStatus == UndoStatus.Pop)
            {
                return;
            }

            if (feature is AnnotationTextItemFeature feature1)
            {
                if (String.IsNullOrEmpty(feature1.Text) || string.IsNullOrEmpty(feature1.Text.Trim()))
                {
                    return;
                }
            }

            var copyManager = feature.Clone();

            if (copyManager != null)
            {
                DicomUndoManager.Push(new UndoItem(status, copyManager));
            }
        }

        private void UndoSingleItem()
        {
            // An Add entry puts the stored feature back, and the change handler then gives it a
            // results node. Its IndexInResults becomes the measure-feature count including itself,
            // for example 3 when two others exist. A Remove entry deletes the live feature that
            // has the same Id.
            var item = DicomUndoManager.Pop();

            if (item != null)
            {
                var feature = item.Item;

                if (item.Status == UndoItemStatus.Add)
                {
                    _dicomMeasureFeatures.Add(feature);

                    if (feature is DicomMeasureFeature dFeature)
                    {
                        int dicomMeasureCount = _dicomMeasureFeatures.Count(v => v is DicomMeasureFeature);
                        dFeature.IndexInResults = dicomMeasureCount;
                        dFeature.ReResultValue();
                    }
                }

                if (item.Status == UndoItemStatus.Remove)
                {
                    var currentFeature = _dicomMeasureFeatures.FirstOrDefault(v => v.Id == feature.Id);

                    if (currentFeature != null)
                    {
                        _dicomMeasureFeatures.Remove(currentFeature);
                    }
                }

                // Returns the status to None so later edits are recorded again; when the history
                // is empty, the status is left as it was.
                DicomUndoManager.CurrentUndoStatus = UndoStatus.None;
            }
        }

        private void UndoAllItem()
        {
            // Pop is set before clearing, so the removals raised by Clear push no Add entries. The
            // history is emptied as well, so undo-all cannot itself be undone.
            DicomUndoManager.CurrentUndoStatus = UndoStatus.Pop;
            DicomUndoManager.Clear();
            _dicomMeasureFeatures.Clear();
            DicomUndoManager.CurrentUndoStatus = UndoStatus.None;
        }

        /// <summary>
        /// Returns whether the tool reported a change, or false when there is no current tool. The
        /// auxiliary item follows the mouse only when a point is supplied.
        /// </summary>
        public bool MouseActionChanged(MouseActionArgs args)
        {
            if (CurrentDicomToolItem != null)
            {
                if (CurrentAuxiliaryItem != null)
                {
                    if (args.MeasureDicomPoint != null)
                    {
                        CurrentAuxiliaryItem.MouseLocation = args.MeasureDicomPoint;
                    }
                }

                var isResultChanged = CurrentDicomToolItem.Execute(args);

                if (isResultChanged)
                {
                    if (CurrentDicomToolItem.Feature != null)
                    {
                        // A feature joins the list on a MouseDown that leaves the tool Running,
                        // which is the click that starts a drawing. IndexInResults is 1-based:
                        // with two measure features present, a new one gets 3.
                        if (args.MouseActionEnum == MouseActionEnum.MouseDown)
                        {
                            if (CurrentDicomToolItem.Status == MeasureDrawingStatus.Running)
                            {
                                _dicomMeasureFeatures.Add(CurrentDicomToolItem.Feature);

                                if (CurrentDicomToolItem.Feature is DicomMeasureFeature f)
                                {
                                    int dicomMeasureCount = _dicomMeasureFeatures.Count(v => v is DicomMeasureFeature);
                                    f.IndexInResults = dicomMeasureCount;
                                }
                            }
                        }
                    }
                }

                return isResultChanged;
            }

            return false;
        }

        private void OnCurrentMearsureItemChanging()
        {
            // Finishes the outgoing tool and detaches the status handler, so a tool that is no
            // longer current stops driving undo recording.
            if (_currentDicomToolItem != null)
            {
                if (_currentDicomToolItem != null)
                {
                    _currentDicomToolItem.Status = MeasureDrawingStatus.Finished;
                }

                _currentDicomToolItem.DrawingStatusChanged -= OnDrawingStatusChanged;
            }
        }

        /// <summary>
        /// Standard-line drawings are ignored. When a drawing finishes, the last feature in the
        /// list is treated as the one just drawn. An empty text annotation is removed instead of
        /// recorded, and a feature whose Id is already at the top of the undo history is not pushed
        /// again. Otherwise a Remove entry is pushed, so undo takes the drawing away.
        /// </summary>
        private void OnDrawingStatusChanged(object sender, MeasureDrawingStatus e)
        {
            if (sender is DicomStandardLineToolItem)
            {
                return;
            }

            if (e == MeasureDrawingStatus.Finished)
            {
                var feature = _dicomMeasureFeatures.LastOrDefault();

                if (feature != null)
                {
                    if (feature is AnnotationTextItemFeature feature1)
                    {
                        if (String.IsNullOrEmpty(feature1.Text) || string.IsNullOrEmpty(feature1.Text.Trim()))
                        {
                            _dicomMeasureFeatures.Remove(feature);
                            return;
                        }
                    }

                    var lastUndoItem = DicomUndoManager.Peek();

                    if (lastUndoItem != null && feature.Id == lastUndoItem.Item.Id)
                    {
                        return;
                    }

                    PushUndoItem(UndoItemStatus.Remove, feature);
                }
            }
        }
        protected virtual void OnCurrentMearsureItemChanged()
        {
            // The eraser tool gets the eraser auxiliary item and every other tool gets the line
            // item. With a null tool, the auxiliary item keeps its previous value and only the
            // event is raised.
            if (_currentDicomToolItem != null)
            {
                if (_currentDicomToolItem is AnnotationEraserToolItem)
                {
                    CurrentAuxiliaryItem = _defaultEraserItem;
                }
                else
                {
                    CurrentAuxiliaryItem = _currentDicomToolItem != null ? _defaultAuxiliaryItem : null;
                }

                _currentDicomToolItem.DrawingStatusChanged += OnDrawingStatusChanged;
            }

            CurrentDicomToolItemChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnCurrentAuxiliaryItemChanged()
        {
            CurrentAuxiliaryItemChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
        }

        #endregion
    }
}
