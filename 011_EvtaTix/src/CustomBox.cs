/*
 * A WPF button that draws nothing but a bitmap and swaps that bitmap as the pointer enters,
 * leaves, presses and releases. Each state change builds a new sealed ControlTemplate whose whole
 * visual tree is one Image showing the chosen bitmap. Setting BigImage gives the resting picture
 * and sizes the button. MouseOverImage and BigClickImage give the hover and pressed pictures. A
 * private flag remembers whether the pointer is over the button, so a release can pick the right
 * picture.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;

namespace EvtaTix
{
    public class CustomBox : Button
    {
        public BitmapImage m_bigImage = null;
        public BitmapImage BigClickImage = null;
        public BitmapImage MouseOverImage = null;
        /// <summary>
        /// Set on enter and cleared on leave; only OnMouseUp reads it.
        /// </summary>
        private bool m_mouseOver = false;
        public BitmapImage BigImage
        {
            get
            {
                return m_bigImage;
            }
            set
            {
                
                m_bigImage = value;
                // 流程按鈕用圖
               FrameworkElementFactory imageFactory = new FrameworkElementFactory(typeof(Image));
               imageFactory.SetValue(Image.SourceProperty, m_bigImage);

               ControlTemplate btnTemplate = new ControlTemplate(typeof(CustomBox));
               btnTemplate.VisualTree = imageFactory;
               btnTemplate.Seal();
               // Replacing Template drops the default button chrome, so only the image is drawn.
               this.Template = btnTemplate;

               // Size follows the bitmap's pixel counts; for example, a 120x40 image gives a
               // button 120 wide and 40 high.
               this.Width = BigImage.PixelWidth;
               this.Height = BigImage.PixelHeight;

                m_bigImage.Freeze();
            }

        }
        public CustomBox()
        {
            Background = System.Windows.Media.Brushes.Transparent; 
            // A null focus style stops the dashed focus rectangle from being drawn over the image.
            this.FocusVisualStyle = null;
        }
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            // 流程按鈕
            FrameworkElementFactory imageFactory = new FrameworkElementFactory(typeof(Image));
            imageFactory.SetValue(Image.SourceProperty, MouseOverImage);

            ControlTemplate btnTemplate = new ControlTemplate(typeof(CustomBox));
            btnTemplate.VisualTree = imageFactory;
            btnTemplate.Seal();
            this.Template = btnTemplate;

            m_mouseOver = true;
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            // 流程按鈕
            FrameworkElementFactory imageFactory = new FrameworkElementFactory(typeof(Image));
            imageFactory.SetValue(Image.SourceProperty, m_bigImage);

            ControlTemplate btnTemplate = new ControlTemplate(typeof(CustomBox));
            btnTemplate.VisualTree = imageFactory;
            btnTemplate.Seal();
            this.Template = btnTemplate;

            m_mouseOver = false;
            base.OnMouseLeave(e);
 
        }
        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // 流程按鈕
            FrameworkElementFactory imageFactory = new FrameworkElementFactory(typeof(Image));
            // The pressed picture stays until a release or a leave installs another template.
            imageFactory.SetValue(Image.SourceProperty, BigClickImage);

            ControlTemplate btnTemplate = new ControlTemplate(typeof(CustomBox));
            btnTemplate.VisualTree = imageFactory;
            btnTemplate.Seal();
            this.Template = btnTemplate;

            base.OnMouseDown(e);
 
        }
        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // 流程按鈕
            FrameworkElementFactory imageFactory = new FrameworkElementFactory(typeof(Image));
            // Hover picture if the pointer is still over the button, resting picture otherwise.
            imageFactory.SetValue(Image.SourceProperty, (m_mouseOver)?MouseOverImage:m_bigImage);

            ControlTemplate btnTemplate = new ControlTemplate(typeof(CustomBox));
            btnTemplate.VisualTree = imageFactory;
            btnTemplate.Seal();
            this.Template = btnTemplate;

            base.OnMouseUp(e);
        }
    }



}
