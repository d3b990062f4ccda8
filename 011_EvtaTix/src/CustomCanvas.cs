/*
 * Lays out three children in a horizontally centered vertical stack whose vertical placement
 * depends on State. Measuring offers every child the whole available size and the panel claims
 * that size; ArrangeOverride then places each child from its DesiredSize. Because State is
 * registered with AffectsArrange, setting it reruns only the arrange pass, so switching states
 * moves the children without remeasuring them.
 */
using System.Windows.Controls;
using System.Windows;

namespace EvtaTix
{
    class CustomCanvas : Panel
    {
        public static readonly DependencyProperty StateProperty =
           DependencyProperty.Register("State", typeof(CustomCanvasState), typeof(CustomCanvas),
           new FrameworkPropertyMetadata(CustomCanvasState.Normal, FrameworkPropertyMetadataOptions.AffectsArrange));

        public CustomCanvasState State
        {
            get { return (CustomCanvasState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement item in this.Children)
            {
                item.Measure(new Size(availableSize.Width, availableSize.Height));
            }
            return availableSize;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElement uiEle;
            Point point;

            // Children[0] to [2] are indexed directly, so the panel needs at least three children
            // or the indexer throws; a State outside the three handled values leaves the children
            // unarranged.
            if (State == CustomCanvasState.Resizing)
            {
                uiEle = Children[0];
                // Each x centers its child: with a final width of 400 and a child width of 100, x
                // is (400 - 100) / 2 = 150.
                point = new Point((finalSize.Width - uiEle.DesiredSize.Width) / 2, 0);
                uiEle.Arrange(new Rect(point, uiEle.DesiredSize));

                uiEle = Children[2];
                // In Resizing the children sit flush one under another, and child 2 starts at the
                // summed heights of children 0 and 1.
                point = new Point((finalSize.Width - uiEle.DesiredSize.Width) / 2, Children[0].DesiredSize.Height + Children[1].DesiredSize.Height);
                uiEle.Arrange(new Rect(point, uiEle.DesiredSize));

                uiEle = Children[1];
                point = new Point((finalSize.Width - uiEle.DesiredSize.Width) / 2, Children[0].DesiredSize.Height);
                uiEle.Arrange(new Rect(point, uiEle.DesiredSize));
            }
            else if (State == CustomCanvasState.Normal)
            {
                uiEle = Children[0];
                // Child 0 starts at the top, and child 1 starts just below it.
                point = new Point((finalSize.Width - uiEle.DesiredSize.Width) / 2, 0);
                uiEle.Arrange(new Rect(point, uiEle.DesiredSize));

                uiEle = Children[2];
                // Child 2 ends one of its own heights above the bottom: with a final height of 300
                // and a child height of 30, y is 300 - 60 = 240.
                point = new Point((finalSize.Width - uiEle.DesiredSize.Width) / 2, finalSize.Height - 2 * uiEle.DesiredSize.Height);
                uiEle.Arrange(new Rect(point, uiEle.DesiredSize));

                uiEle = Children[1];
                point = new Point((finalSize.Width - uiEle.DesiredSize.Width) / 2, Children[0].DesiredSize.Height);
                uiEle.Arrange(new Rect(point, uiEle.DesiredSize));

            }
            else if (State == CustomCanvasState.Minimized)
            {
                uiEle = Children[1];
                // Only child 1 stays inside the panel, centered on both axes.
                point = new Point((finalSize.Width - uiEle.DesiredSize.Width) / 2, (finalSize.Height - uiEle.DesiredSize.Height) / 2);
                uiEle.Arrange(new Rect(point, uiEle.DesiredSize));

                uiEle = Children[0];
                // A negative y puts child 0 wholly above the top edge, and child 2 below starts at
                // finalSize.Height, just past the bottom.
                point = new Point((finalSize.Width - uiEle.DesiredSize.Width) / 2, -uiEle.DesiredSize.Height);
                uiEle.Arrange(new Rect(point, uiEle.DesiredSize));

                uiEle = Children[2];
                point = new Point((finalSize.Width - uiEle.DesiredSize.Width) / 2, finalSize.Height);
                uiEle.Arrange(new Rect(point, uiEle.DesiredSize));
            }

            return finalSize;
        }
    }
}
