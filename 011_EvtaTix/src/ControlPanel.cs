/*
 * Lays out a toolbar of CustomButtons followed by a CustomBox and a resize Thumb, using one or two
 * button rows depending on the available width. MeasureOverride first tries big-mode buttons and
 * falls back to small mode. If the buttons still overflow, it splits them after the sixth button.
 * It records each row's members and size in two parallel lists. ArrangeOverride reads those lists
 * to centre each row and stack the rows downward, then pins the Thumb to the bottom-right corner,
 * so Measure must run before Arrange. ColumnViewportConverter turns a number into a fixed-width
 * Rect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace EvtaTix
{
    /// <summary>
    /// Child order is a contract: every child except the last two must be a CustomButton, the
    /// second-to-last a CustomBox and the last a Thumb; the two-row path also needs at least seven
    /// buttons.
    /// </summary>
    public class ControlPanel : Panel
    {
        // 描述每行所占面积
        List<Size> m_exactLineSizes = new List<Size>();
        // 描述每行中包含哪些控件
        List<List<UIElement>> m_childrenInLines = new List<List<UIElement>>();

        /// <summary>
        /// Returns the full available width and the sum of the row heights; the Thumb is measured
        /// but placed in no row, so it adds no height.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size measuredSize;
            double totalLength = 0;
            List<UIElement> list = new List<UIElement>();
            Size sz = new Size(0, 0);
            CustomButton button = null;
            CustomBox box = null;
            Thumb thumb = null;

            // 设置布局所需要的内容
            m_exactLineSizes.Clear();
            m_childrenInLines.Clear();
            
            // 第一次布局时使用大模式来布局
            for (int i = 0; i < Children.Count - 2; i++)
            {
                // Each button starts in big mode with a left separator and no top separator; after
                // the loop, the first button's left separator is removed because nothing lies to
                // its left.
                button = Children[i] as CustomButton;
                button.ShowLeftSplitter = true;
                button.ShowTopSplitter = false;
                button.OnBigMode = true;
                button.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            (Children[0] as CustomButton).ShowLeftSplitter = false;
            box = Children[Children.Count - 2] as CustomBox;
            box.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            thumb = Children[Children.Count - 1] as Thumb;
            thumb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            for (int i = 0; i < Children.Count - 2; i++)
                totalLength += Children[i].DesiredSize.Width;

            // 如果大模式下超过了长度，重新使用小模式来进行布局
            if (totalLength > availableSize.Width)
            {
                // Example, assuming each desired width equals the button's set Width: ten buttons
                // at 50 give 500, which exceeds 400 available, so they are remeasured small at 36
                // each, giving 360, which fits.
                totalLength = 0;
                for (int i = 0; i < Children.Count - 2; i++)
                {
                    button = Children[i] as CustomButton;
                    button.OnBigMode = false;
                    button.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                }

                for (int i = 0; i < Children.Count - 2; i++)
                    totalLength += Children[i].DesiredSize.Width;
            }

            // Still too wide in small mode, so the first six buttons form one row and the rest a
            // second row; the split point is fixed at six whatever the width.
            if (totalLength > availableSize.Width)
            {
                for (int i = 0; i < 6; i++)
                {
                    button = Children[i] as CustomButton;
                    button.UpdateTemplate();
                    list.Add(button);
                    sz.Width += button.DesiredSize.Width;
                    sz.Height = Math.Max(sz.Height, button.DesiredSize.Height);
                }
                m_childrenInLines.Add(list);
                m_exactLineSizes.Add(sz);

                list = new List<UIElement>();
                sz = new Size(0, 0);
                // The second row's first button loses its left separator, and every second-row
                // button gets a top separator that draws the line between the rows.
                button = Children[6] as CustomButton;
                button.ShowLeftSplitter = false;
                for (int i = 6; i < Children.Count - 2; i++)
                {
                    button = Children[i] as CustomButton;
                    button.ShowTopSplitter = true;
                    button.UpdateTemplate();
                    list.Add(button);
                    sz.Width += button.DesiredSize.Width;
                    sz.Height = Math.Max(sz.Height, button.DesiredSize.Height);
                }
                m_childrenInLines.Add(list);
                m_exactLineSizes.Add(sz);
            }
            else
            {
                for (int i = 0; i < Children.Count - 2; i++)
                {
                    button = Children[i] as CustomButton;
                    button.UpdateTemplate();
                    list.Add(button);
                    sz.Width += button.DesiredSize.Width;
                    sz.Height = Math.Max(sz.Height, button.DesiredSize.Height);
                }
                m_childrenInLines.Add(list);
                m_exactLineSizes.Add(sz);
            }

            // The CustomBox always gets its own last row beneath the buttons.
            list = new List<UIElement>();
            sz = new Size(0, 0);
            list.Add(box);
            sz.Width += box.DesiredSize.Width;
            sz.Height = Math.Max(sz.Height, box.DesiredSize.Height);
            m_childrenInLines.Add(list);
            m_exactLineSizes.Add(sz);

            measuredSize = new Size(availableSize.Width, 0);

            m_exactLineSizes.ForEach(s => measuredSize.Height += s.Height);
            return measuredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Point position = new Point(0, 0);
            // Rows stack from the top, and X restarts for each row so the row is centred: a
            // 360-wide row in a 400-wide panel starts at 20, and a row wider than the panel gets a
            // negative X.
            for (int i = 0; i < m_childrenInLines.Count; i++)
            {
                List<UIElement> elements = m_childrenInLines[i];
                Size lineSize = m_exactLineSizes[i];
                // 横向居中
                position.X = (finalSize.Width - lineSize.Width) / 2;
                for (int j = 0; j < elements.Count; j++)
                {
                    UIElement ele = elements[j];
                    ele.Arrange(new Rect(position, ele.DesiredSize));
                    position.Offset(ele.DesiredSize.Width, 0);
                }
                position.Offset(0, lineSize.Height);
            }

            // 把resizer重新定位到右下角
            UIElement resizerElement = Children[Children.Count - 1];
            // Places the Thumb flush against the bottom-right corner of the final size, outside
            // the row layout.
            position = new Point(finalSize.Width - resizerElement.DesiredSize.Width, finalSize.Height - resizerElement.DesiredSize.Height);
            resizerElement.Arrange(new Rect(position, resizerElement.DesiredSize));

            return finalSize;
        }
    }
    class ColumnViewportConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double doubleValue = System.Convert.ToDouble(value);
            return new Rect(0, 0, 10 * 50, doubleValue * 2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: updating the source through this converter throws.
            throw new NotSupportedException("Source shouldn't be updated");
        }
    }

}
