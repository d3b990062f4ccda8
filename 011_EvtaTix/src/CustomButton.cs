/*
 * Draws a button entirely from code. UpdateTemplate builds a new ControlTemplate whose Canvas
 * shows a bitmap centred in a fixed size, plus optional separator lines. It picks one of four
 * bitmaps by pressed state and big or small mode. The Background value is copied into the
 * template, so hovering changes it and then rebuilds the template. Pressing and releasing the left
 * button, and every assignment to the three layout properties, also rebuild it; ControlPanel sets
 * these properties while measuring to switch size and separators.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;

namespace EvtaTix
{
    public class CustomButton : Button
    {
        public BitmapImage SmallBitmap;
        public BitmapImage SmallClickBitmap;

        public BitmapImage BigBitmap;
        public BitmapImage BigClickBitmap;
       
        /// <summary>
        /// Defaults give a big-mode button with a left separator and no top separator; m_onClick is
        /// set on left button down and cleared on left button up.
        /// </summary>
        private bool m_showTopSplitter;
        private bool m_onClick;
        private bool m_showLeftSplitter = true;
        private bool m_onBigMode = true;

        public CustomButton()
        {
            Background = Brushes.Transparent;

            FocusVisualStyle = null;
        }

        /// <summary>
        /// If the selected bitmap is null, the method returns before touching Width, Height or
        /// Template, so the previous look stays.
        /// </summary>
        public void UpdateTemplate()
        {
            FrameworkElementFactory canvas = new FrameworkElementFactory(typeof(Canvas));
            canvas.SetValue(Canvas.BackgroundProperty, Background);

            BitmapImage currentBitmap = null;
            if (m_onClick)
            {
                if (OnBigMode) 
                    currentBitmap = BigClickBitmap;
                else
                    currentBitmap = SmallClickBitmap;
            }
            else
            {
                if (OnBigMode)
                    currentBitmap = BigBitmap;
                else
                    currentBitmap = SmallBitmap;
            }
            if (currentBitmap == null) return;
            currentBitmap.Freeze();

            // Big mode is 50 by 32 and small mode 36 by 20; these set the button's own Width and
            // Height, which ControlPanel then measures.
            if (OnBigMode)
            {
                Width = 50;
                Height = 32;
            }
            else
            {
                Width = 36;
                Height = 20;
            }
            canvas.SetValue(FrameworkElement.WidthProperty, Width);
            canvas.SetValue(FrameworkElement.HeightProperty, Height);

            FrameworkElementFactory Image = new FrameworkElementFactory(typeof(Image));
            Image.SetValue(System.Windows.Controls.Image.SourceProperty, currentBitmap);
            Image.SetValue(FrameworkElement.WidthProperty, (double)currentBitmap.PixelWidth);
            Image.SetValue(FrameworkElement.HeightProperty, (double)currentBitmap.PixelHeight);
            // Centres by pixel size, so a 24-pixel-wide bitmap in the 50-wide big button sits at
            // Left 13.
            Image.SetValue(Canvas.LeftProperty, (Width - currentBitmap.PixelWidth) / 2);
            Image.SetValue(Canvas.TopProperty, (Height - currentBitmap.PixelHeight) / 2); 

            canvas.AppendChild(Image);

            // decorate the Button with Rectangles
            if (ShowLeftSplitter)
            {
                // The left separator is a 1-wide line covering the middle 70% of the height, 22.4
                // tall starting at 4.8 in big mode, in white at alpha 64 of 255.
                FrameworkElementFactory Sep0 = new FrameworkElementFactory(typeof(Rectangle));
                Sep0.SetValue(FrameworkElement.WidthProperty, 1.0);
                Sep0.SetValue(FrameworkElement.HeightProperty, Height * 0.7);
                Sep0.SetValue(Rectangle.FillProperty, new SolidColorBrush(Color.FromArgb(64, 255, 255, 255)));
                Sep0.SetValue(Canvas.TopProperty, Height * 0.15);
                canvas.AppendChild(Sep0);
            }

            // The top separator spans the full width at Canvas top 0, marking the boundary with
            // the row above.
            if (ShowTopSplitter)
            {
                FrameworkElementFactory Sep1 = new FrameworkElementFactory(typeof(Rectangle));
                Sep1.SetValue(FrameworkElement.WidthProperty, Width);
                Sep1.SetValue(FrameworkElement.HeightProperty, 1.0);
                Sep1.SetValue(Rectangle.FillProperty, new SolidColorBrush(Color.FromArgb(64, 255, 255, 255)));
                canvas.AppendChild(Sep1);
            }

            // Sealing makes the template read-only before it is assigned; each call creates a
            // fresh template rather than editing the old one.
            ControlTemplate newTemplate = new ControlTemplate(typeof(CustomButton));
            newTemplate.VisualTree = canvas;
            newTemplate.Seal();

            Template = newTemplate;
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            Background = Brushes.Transparent;
            UpdateTemplate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            // White at alpha 100 fading to fully transparent, with a 90-degree angle so the
            // gradient runs vertically.
            Background = new LinearGradientBrush(Color.FromArgb(100, 255, 255, 255), Color.FromArgb(0, 255, 255, 255), 90);
            UpdateTemplate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            m_onClick = true;
            UpdateTemplate();
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            m_onClick = false;
            UpdateTemplate();
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Each assignment rebuilds the template even if the value is unchanged; the other two
        /// setters behave the same way.
        /// </summary>
        public bool OnBigMode
        {
            get { return m_onBigMode; }
            set
            {
                m_onBigMode = value;
                UpdateTemplate();
            }
        }

        public bool ShowLeftSplitter
        {
            get { return m_showLeftSplitter; }
            set
            {
                m_showLeftSplitter = value;
                UpdateTemplate();
            }
        }

        public bool ShowTopSplitter
        {
            get { return m_showTopSplitter; }
            set
            {
                m_showTopSplitter = value;
                UpdateTemplate();
            }
        }
    }
}
