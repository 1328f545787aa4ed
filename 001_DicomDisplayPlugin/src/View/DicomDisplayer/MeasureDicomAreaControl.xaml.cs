/*
 * Forwards left-button presses, mouse moves and mouse-up events over the measuring area to the
 * data context's IMearsureAreaViewModel, but only while that view model is active. Each event
 * carries a point relative to this control. When the measure manager's current auxiliary item is
 * the eraser, a visual hit test first finds the topmost IShape under the pointer. A move then
 * flags the eraser as selected or not, and a press removes the measure item with that shape's Id
 * before the press itself is forwarded.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DicomDisplayPlugin.View.DicomDisplayer.Annotation;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.ViewModels;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations;
using DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels;
using DicomDisplayPlugin.Manager;

namespace DicomDisplayPlugin.View.DicomDisplayer
{
	/// <summary>
	/// MeasureDicomAreaControl.xaml 的交互逻辑
	/// </summary>
	public partial class MeasureDicomAreaControl
		: ItemsControl
	{
		/// <summary>
		/// Defaults to true, which shows the hand cursor; false hides the system cursor by setting
		/// Cursors.None.
		/// </summary>
		public static readonly DependencyProperty ShowSystemCursorProperty =
			DependencyProperty.Register("ShowSystemCursor", typeof(bool), typeof(MeasureDicomAreaControl),
				new FrameworkPropertyMetadata(true, OnShowSystemCursorPropertyChanged));

		/// <summary>
		/// Cleared before each hit test and set by the hit-test callback; keeps the last result until the next hit test, so it
		/// is stale outside eraser mode.
		/// </summary>
		IShape _currentElement;

		private static void OnShowSystemCursorPropertyChanged(
			DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var area = d as MeasureDicomAreaControl;
			if (area != null)
			{
				if ((bool)e.NewValue)
				{
					area.Cursor = Cursors.Hand;
				}
				else
				{
					area.Cursor = Cursors.None;
				}
			}
		}

		public bool ShowSystemCursor
		{
			get { return (bool)GetValue(ShowSystemCursorProperty); }
			set { SetValue(ShowSystemCursorProperty, value); }
		}

		/// <summary>
		/// 初始化
		/// </summary>
		public MeasureDicomAreaControl()
		{
			InitializeComponent();
			// The changed callback does not run for the default value, so the hand cursor that
			// matches ShowSystemCursor = true has to be set here.
			this.Cursor = Cursors.Hand;
		}

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			var viewModel = this.DataContext as IMearsureAreaViewModel;
			if (viewModel != null)
			{
				// An inactive view model or a repeated click returns before Handled is set, so the
				// event keeps routing to other handlers.
				if (!viewModel.IsActive)
				{
					return;
				}

				// A press with ClickCount 2 or more, as in a double click, neither erases nor
				// reaches the view model.
				if (e.ClickCount > 1)
				{
					return;
				}

				//获取当前测量区域和当前测量控件的相对位置
				var p = e.GetPosition(this);
				var manager = AppManager.Instance.GetManager<IDicomMeasureManager>();
				// In eraser mode the hit test runs before the press is forwarded, so the view
				// model sees the press after any removal.
				if (manager.CurrentAuxiliaryItem is DicomMeasureEraserFeature)
				{
					this.GetCurrentElement(p);
					if (this._currentElement != null)
					{
						// Shapes without an Id are hit but erase nothing; only the first measure
						// item whose Id matches is removed.
						if (!string.IsNullOrEmpty(this._currentElement.Id))
						{
							var measureItem =
								 manager.DicomFeaturesManager.DicomMeasureItems.FirstOrDefault(v => v.Id == this._currentElement.Id);
							if (measureItem != null)
							{
								manager.DicomFeaturesManager.RemoveDicomItemFeature(measureItem);
							}
						}
					}
				}
				viewModel.MouseDownMearsure(new MouseActionArgs(MouseActionEnum.MouseDown,
					new MeasureDicomPoint(p.X, p.Y)));
			}
			// Also reached when the data context is not a measure area view model, so the press is
			// marked handled either way.
			e.Handled = true;
		}
		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			var viewModel = this.DataContext as IMearsureAreaViewModel;
			if (viewModel != null)
			{
				if (!viewModel.IsActive)
				{
					return;
				}

			   //获取当前测量区域和当前测量控件的相对位置
			   var p = e.GetPosition(this);
				
			    var manager = AppManager.Instance.GetManager<IDicomMeasureManager>();
				var eraserFeature = manager.CurrentAuxiliaryItem as DicomMeasureEraserFeature;
				// The eraser's selected state tracks the pointer: true only while an IShape is
				// under it.
				if (eraserFeature != null)
				{
					this.GetCurrentElement(p);
					if (this._currentElement != null)
					{
						eraserFeature.IsSelected = true;
					}
					else
					{
						eraserFeature.IsSelected = false;
					}
				}

				//激活测量区域的
				viewModel.MouseMoveMearsure(new MouseActionArgs(MouseActionEnum.MouseMove,
					new MeasureDicomPoint(p.X, p.Y)));
			}
			e.Handled = true;
		}

		/// <summary>
		/// Unlike the press, mouse up is forwarded for any button and any click count, and no
		/// eraser check is done.
		/// </summary>
		protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
		{
			var viewModel = this.DataContext as IMearsureAreaViewModel;
			if (viewModel != null)
			{
				if (!viewModel.IsActive)
				{
					return;
				}

				//获取当前测量区域和当前测量控件的相对位置
				var p = e.GetPosition(this);

				//激活测量区域的
				viewModel.MouseUpMearsure(new MouseActionArgs(MouseActionEnum.MouseUp,
					new MeasureDicomPoint(p.X, p.Y)));
			}
			e.Handled = true;
		}

		/// <summary>
		/// 检查鼠标控制元素
		/// </summary>
		/// <param name="point"></param>
		private void GetCurrentElement(Point point)
		{
			// Cleared first so that a hit test that reaches no IShape leaves it null.
			this._currentElement = null;
			PointHitTestParameters hitTestParameters = new PointHitTestParameters(point);
			VisualTreeHelper.HitTest(this, new HitTestFilterCallback(this.HitTestFilter),
				new HitTestResultCallback(this.HitTestCallback), hitTestParameters);
		}

		#region hit test
		/// <summary>
		/// WPF reports hits from the top of the z-order downward, so stopping at the first IShape
		/// picks the topmost one; a non-shape hit resets the field and the search goes on.
		/// </summary>
		private HitTestResultBehavior HitTestCallback(HitTestResult result)
		{
			var s = result.VisualHit as IShape;
			if (s != null)
			{
				this._currentElement = s;
				return HitTestResultBehavior.Stop;
			}
			this._currentElement = null;
			return HitTestResultBehavior.Continue;
		}

		/// <summary>
		/// Matches on the runtime type name, so Canvas panels and this control are not reported but
		/// their children are still tested; a subclass with another name is not skipped.
		/// </summary>
		private HitTestFilterBehavior HitTestFilter(DependencyObject o)
		{
			switch (o.GetType().Name)
			{
				case "Canvas":
					return HitTestFilterBehavior.ContinueSkipSelf;
				case "MeasureDicomAreaControl":
					return HitTestFilterBehavior.ContinueSkipSelf;
				default:
					return HitTestFilterBehavior.Continue;
			}
		}
		#endregion
	}
}
