/*
 * Renders one RSS news item into a fixed-size picture, 800x480 for HORIZONTAL mode and 480x800
 * otherwise. Each render first picks one of ten layouts (L1H–L5H, L1V–L5V). The choice depends on
 * whether an illustration exists, how tall the description wraps at 20-unit Arial, and whether the
 * illustration exceeds 200 pixels on a side; it is stored in m_internalMode for the drawing branch
 * that follows. Each branch paints the background, an optional channel header and the content
 * through shared helpers that place text by the ink bounds from MeasureStringRect.
 * Render_Dispacher reads an RSSLayoutInfo and returns a BMP stream; Render reads the instance
 * properties and returns the bitmap.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.IO;

namespace NewsRSSPlugin
{
    /// <summary>
    /// One instance can render many items in turn. The frozen brushes, shadow images and glow
    /// effect are built once and reused by every call. m_internalMode and the Render_Dispacher
    /// drawing fields are rewritten on each call, so their values describe only the most recent
    /// render.
    /// </summary>
    public class RSSLayout
    {
        /// <summary>
        /// Per-item inputs passed by value to Render_Dispacher, which reads only these fields and
        /// never the instance properties or Mode. Two fields steer layout selection: a null
        /// m_illustrationInfo sends the render to the text-only layouts, and a null
        /// m_descriptionInfo skips the description measurement.
        /// </summary>
        public struct RSSLayoutInfo
        {
            /// <summary>
            /// HORIZONTAL gives the 800x480 canvas; any other value is handled as vertical and
            /// gives 480x800.
            /// </summary>
            public RSS_MODE m_modeInfo;
            /// <summary>
            /// When null, only the text-only layouts L4 and L5 can be chosen and no picture is
            /// drawn. When set with a long description, its pixel size picks L2 (more than 200 on
            /// either side) or L3.
            /// </summary>
            public BitmapSource m_illustrationInfo;
            /// <summary>
            /// Null and empty behave differently. Null skips measurement and selects L1 or L5
            /// directly, while an empty string is measured like any other text. In the L1H branch
            /// of Render_Dispacher a non-null empty string also counts as present when deciding
            /// whether to draw the dark text mask.
            /// </summary>
            public string m_descriptionInfo;
            /// <summary>
            /// Drawn only when non-empty. In L1 layouts its measured height sets where the dark
            /// mask and the illustration's free area meet.
            /// </summary>
            public string m_titleInfo;
            /// <summary>
            /// A non-empty channel title is on its own enough to make the white header band appear.
            /// </summary>
            public string m_channelTitleInfo;
            /// <summary>
            /// A non-null logo forces the header band and pushes the channel title right by the
            /// logo's drawn width plus a gap, 29 units horizontally or 10 vertically.
            /// </summary>
            public BitmapSource m_channelLogoInfo;
            /// <summary>
            /// Placed at the right end of the header strip after the channel title, and left out
            /// when the remaining strip is not wider than its ink.
            /// </summary>
            public string m_publishDateInfo;
            /// <summary>
            /// Drawn as 16-unit white Arial anchored at the bottom right of the canvas; null or
            /// empty draws nothing.
            /// </summary>
            public string m_pagesInfo;
        }

        /// <summary>
        /// 渲染结果，RenderedBitmap用来记录渲染的结果，BMP格式
        /// </summary>
        private RenderTargetBitmap bitmap = null;

        public Stream RenderedBitmapStream
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                ms.Position = 0;
                return ms;
            }
        }

        public byte[] RenderedBitmapBytes
        {
            get
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// 显示模式
        /// </summary>
        private RSS_MODE m_mode = RSS_MODE.HORIZONTAL;
        /// <summary>
        /// Read only by Render. Render_Dispacher takes orientation from RSSLayoutInfo.m_modeInfo,
        /// so setting this property does not affect it.
        /// </summary>
        public RSS_MODE Mode
        {
            set { this.m_mode = value; }
            get { return this.m_mode; }
        }
        /// <summary>
        /// Written by the layout-selection step at the start of Render and Render_Dispacher and
        /// read by their drawing branches in the same call. Every path through selection assigns
        /// it, so the initial L1H never decides a render.
        /// </summary>
        private RSS_INTERNAL_MODE m_internalMode = RSS_INTERNAL_MODE.L1H;

        private BitmapSource m_illustration = null;
        /// <summary>
        /// Read by Render. Null selects the text-only layouts, so the picture helpers are never
        /// called with a null image.
        /// </summary>
        public BitmapSource Illustration
        {
            set { this.m_illustration = value; }
            get { return this.m_illustration; }
        }

        private string m_description = null;
        /// <summary>
        /// Render measures this at 20-unit Arial with 30-unit lines to choose between short-text
        /// and long-text layouts. Null skips measurement and counts as short.
        /// </summary>
        public string Description
        {
            set { this.m_description = value; }
            get { return this.m_description; }
        }

        private string m_title = null;
        /// <summary>
        /// Drawn only when non-empty. In the L1 layouts a missing title leaves the mask top 16
        /// units above the description (L1H) or level with it (L1V).
        /// </summary>
        public string Title
        {
            set { this.m_title = value; }
            get { return this.m_title; }
        }

        private string m_channelTitle = null;
        public string ChannelTitle
        {
            set { this.m_channelTitle = value; }
            get { return this.m_channelTitle; }
        }

        private BitmapSource m_channelLogo = null;
        /// <summary>
        /// Scaled into the left end of the header strip, at most 200x36 horizontally or 130x36
        /// vertically, and never enlarged beyond 2x.
        /// </summary>
        public BitmapSource ChannelLogo
        {
            set { this.m_channelLogo = value; }
            get { return this.m_channelLogo; }
        }

        private string m_publishDate = null;
        /// <summary>
        /// Right-aligned in whatever header width the channel title leaves, and dropped rather than
        /// overlapped when it does not fit.
        /// </summary>
        public string PublishDate
        {
            set { this.m_publishDate = value; }
            get { return this.m_publishDate; }
        }

        private string m_pages = null;
        /// <summary>
        /// Rendered at the bottom right. In the L1 layouts the description and title are stacked
        /// upward from its position.
        /// </summary>
        public string Pages
        {
            set { this.m_pages = value; }
            get { return this.m_pages; }
        }

        /// <summary>
        /// All three are replaced on every Render_Dispacher call. visual receives the drawing
        /// commands, dImage wraps it as an ImageSource, and im hosts that source so
        /// RenderTargetBitmap can rasterise it.
        /// </summary>
        private System.Windows.Controls.Image im = new System.Windows.Controls.Image();
        private DrawingImage dImage = new DrawingImage();
        private DrawingGroup visual = new DrawingGroup();
        public MemoryStream LayoutMS = new MemoryStream();
        public MemoryStream ProcessLayoutMS = new MemoryStream();

        /// <summary>
        /// Opaque light gray painted over the whole canvas first in every layout. Any area not
        /// covered by a template, picture or band shows this colour.
        /// </summary>
        private System.Windows.Media.Brush backgroundBrush = new System.Windows.Media.SolidColorBrush(Color.FromArgb(0xFF, 0xe0, 0xe1, 0xe2));
        /// <summary>
        /// Black at alpha 150 of 255, about 59% opaque. It is laid over the lower part of the L1
        /// layouts so the white title, description and page text stay readable over the photo.
        /// </summary>
        private System.Windows.Media.Brush maskBrush = new System.Windows.Media.SolidColorBrush(Color.FromArgb(150, 0, 0, 0));

        /// <summary>
        /// Drawn directly above the L1 mask, stretched to the canvas width and kept at their own
        /// pixel height, so their bottom edge meets the mask's top edge. One image is used per
        /// orientation.
        /// </summary>
        BitmapImage HorizontalMaskShadow = null;
        BitmapImage VerticalMaskShadow = null;
        /// <summary>
        /// Outer glow pushed around every illustration. Its GlowSize is also the margin that
        /// DrawIllustration and DrawIllustrationEx remove from each side of the target rectangle,
        /// which keeps the glow inside that rectangle.
        /// </summary>
        OuterGlowBitmapEffect illustrationEffect = new OuterGlowBitmapEffect();

        /// <summary>
        /// Height of the channel header band. It is used for the white band, the gray divider at
        /// y=36, the logo height limit, vertical centring of header text, and the 29-unit (36 - 7)
        /// cap on header text height.
        /// </summary>
        double ChannelInfoMaxHeight = 36;

        #region constructor
        public RSSLayout()
        {
            // The shadow images come from embedded resources by their full manifest names. If a
            // name does not resolve, the stream is null and EndInit cannot decode anything, so
            // construction depends on these resources being embedded.
            HorizontalMaskShadow = new BitmapImage();
            HorizontalMaskShadow.BeginInit();
            HorizontalMaskShadow.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L1H_shadow.png");
            HorizontalMaskShadow.EndInit();
            // Freezing makes each decoded image read-only and shareable, so one copy serves every
            // later render instead of being decoded per call.
            HorizontalMaskShadow.Freeze();
            VerticalMaskShadow = new BitmapImage();
            VerticalMaskShadow.BeginInit();
            VerticalMaskShadow.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L1V_shadow.png");
            VerticalMaskShadow.EndInit();
            VerticalMaskShadow.Freeze();
            // A GlowSize of 10 also sets the 10-unit inset used by both illustration helpers. The
            // glow colour is black at alpha 80, and freezing the effect lets it be pushed onto any
            // number of drawing contexts.
            illustrationEffect.GlowSize = 10;
            illustrationEffect.GlowColor = Color.FromArgb(80, 0, 0, 0);
            illustrationEffect.Freeze();
            // Both brushes are reused across renders; freezing them prevents later changes and
            // lets WPF skip change tracking.
            maskBrush.Freeze();
            backgroundBrush.Freeze();
        }
        #endregion

        /// <summary>
        /// 清除标记数据
        /// 保持width和height
        /// </summary>
        public void Clear()
        {
            // Resets every content field that Render reads. After this, the next Render selects L5
            // (no illustration and no description) and draws neither header band, title nor pages
            // unless they are set again. m_mode and m_internalMode are left as they were.
            this.m_illustration = null;
            this.m_description = null;
            this.m_title = null;
            this.m_channelTitle = null;
            this.m_channelLogo = null;
            this.m_publishDate = null;
            this.m_pages = null;
        }

        #region Render

        /// <summary>
        /// 渲染得到结果
        /// </summary>
        private BitmapSource Render()
        {
            // Works in two phases. First it chooses m_internalMode from orientation, illustration
            // presence and description height; then it records the matching layout into
            // drawingVisual and rasterises it into this bitmap. Unlike Render_Dispacher, the
            // bitmap is returned unfrozen and unencoded.
            RenderTargetBitmap bitmap = null;
            DrawingVisual drawingVisual = new DrawingVisual();

            Size BitmapSize;
            // This typeface and the 20-unit size are used only to measure the description for
            // layout choice. Each drawing branch builds its own typefaces.
            Typeface typeface = new Typeface("Arial");
            // Measuring at this size with 30-unit lines matches what every layout uses to draw
            // descriptions, so the measured height predicts the drawn one.
            const double DefaultDescriptionEmSize = 20;
            // The outer split is illustration versus none, then orientation. L1–L3 can only be
            // reached with a non-null illustration, which is what lets those branches read its
            // pixel size.
            if (this.m_illustration == null)
            {
                if (this.m_mode == RSS_MODE.HORIZONTAL)
                {
                    // Wrap width for measurement: the 800-unit canvas minus a 29-unit margin on
                    // each side, giving 742 units, the same width the L1H description is drawn at.
                    double width = 800 - 29 * 2;
                    // Only null is tested here. An empty string goes through measurement, and its
                    // height stays under the threshold, so it also ends at L5H.
                    if (Description == null)
                    {
                        m_internalMode = RSS_INTERNAL_MODE.L5H;
                    }
                    else
                    {
                        FormattedText descText = new FormattedText(
                            Description,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            typeface,
                            DefaultDescriptionEmSize,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.MaxTextWidth = width;
                        // The ink height measured here covers the full wrapped text, since no
                        // MaxTextHeight has been applied yet.
                        Rect rect = MeasureStringRect(descText, typeface, DefaultDescriptionEmSize);
                        // An ink height under 90 (three 30-unit lines) keeps the short-text L5H
                        // layout. A description wrapping to four lines at 742 units has a
                        // formatted height of 120 and an ink height above 90, so it gets L4H with
                        // its eight-line description area.
                        if (rect.Height < 3 * 30)
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L5H;
                        }
                        else
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L4H;
                        }
                    }
                    BitmapSize = new Size(800, 480);
                }
                else
                {
                    // Vertical wrap width: 480 minus 19 on each side, giving 442 units.
                    double width = 480 - 19 * 2;
                    if (Description == null)
                    {
                        m_internalMode = RSS_INTERNAL_MODE.L5V;
                    }
                    else
                    {
                        FormattedText descText = new FormattedText(
                            Description,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            typeface,
                            DefaultDescriptionEmSize,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.MaxTextWidth = width;
                        Rect rect = MeasureStringRect(descText, typeface, DefaultDescriptionEmSize);
                        // The vertical text-only threshold is 150, five 30-unit lines, at or above
                        // which L4V with its sixteen-line area is used. The same text wraps to
                        // more lines here than at the horizontal 742-unit width.
                        if (rect.Height < 5 * 30)
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L5V;
                        }
                        else
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L4V;
                        }
                    }
                    BitmapSize = new Size(480, 800);
                }
            }
            else
            {
                // Landscape with an illustration: a short description keeps the full-bleed L1H,
                // otherwise the illustration's size picks L2H or L3H.
                if (this.m_mode == RSS_MODE.HORIZONTAL)
                {
                    double width = 800 - 29 * 2;
                    if (this.Description == null)
                    {
                        m_internalMode = RSS_INTERNAL_MODE.L1H;
                    }
                    else
                    {
                        FormattedText descText = new FormattedText(
                            Description,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            typeface,
                            DefaultDescriptionEmSize,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.MaxTextWidth = width;
                        Rect rect = MeasureStringRect(descText, typeface, DefaultDescriptionEmSize);
                        // Below 60, about two lines, the text fits the L1H overlay, whose
                        // description block is capped at two lines (MaxTextHeight 75).
                        if (rect.Height < 2 * 30)
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L1H;
                        }
                        else
                        {
                            // The test is strictly greater than 200 on either axis. A 640x360
                            // picture gets L2H's large box (about 365x404), while 150x150 or
                            // exactly 200x200 gets L3H's 200x200 box beside the title.
                            if (this.m_illustration.PixelWidth > 200 || this.m_illustration.PixelHeight > 200)
                            {
                                m_internalMode = RSS_INTERNAL_MODE.L2H;
                            }
                            else
                            {
                                m_internalMode = RSS_INTERNAL_MODE.L3H;
                            }
                        }
                    }

                    BitmapSize = new Size(800, 480);
                }
                else
                {
                    double width = 480 - 19 * 2;
                    if (this.Description == null)
                    {
                        m_internalMode = RSS_INTERNAL_MODE.L1V;
                    }
                    else
                    {
                        FormattedText descText = new FormattedText(
                            Description,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            typeface,
                            DefaultDescriptionEmSize,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.MaxTextWidth = width;
                        Rect rect = MeasureStringRect(descText, typeface, DefaultDescriptionEmSize);
                        // The vertical full-bleed L1V takes descriptions with an ink height under
                        // 120, four lines, which matches its description cap of 149 units (four
                        // 30-unit lines).
                        if (rect.Height < 4 * 30)
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L1V;
                        }
                        else
                        {
                            // Same size rule as landscape. Over 200 pixels on either side gives
                            // L2V's 442x364 box, otherwise L3V's box of roughly 200x200 centred
                            // near the top.
                            if (this.m_illustration.PixelWidth > 200 || this.m_illustration.PixelHeight > 200)
                            {
                                m_internalMode = RSS_INTERNAL_MODE.L2V;
                            }
                            else
                            {
                                m_internalMode = RSS_INTERNAL_MODE.L3V;
                            }
                        }
                    }
                    BitmapSize = new Size(480, 800);
                }
            }
            // At 96 DPI one drawing unit is one pixel, so BitmapSize is both the drawing area and
            // the pixel size of the result.
            bitmap = new RenderTargetBitmap(Convert.ToInt32(BitmapSize.Width), Convert.ToInt32(BitmapSize.Height), 96, 96, PixelFormats.Default);
            // Drawing commands are recorded into drawingVisual and committed when the context is
            // disposed at the end of this block. That has to happen before bitmap.Render at the
            // end of the method.
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                // Full-bleed picture layout. The text block is measured from the bottom up before
                // anything else, because the illustration's free area and the mask's top both
                // depend on where the title ends.
                if (m_internalMode == RSS_INTERNAL_MODE.L1H)
                {
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    // The header band and divider appear when any of logo, publish date or channel
                    // title has content. Otherwise the illustration may start at y=0.
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        // Guidelines at half-pixel offsets make WPF snap the 1-unit divider at
                        // y=36 to whole device pixels, so it renders as one sharp gray row instead
                        // of blending across two. Pop removes the guideline set again.
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    // Horizontal header strip: from x=29, 743 units wide and 36 tall, ending at
                    // 772 so the right margin matches the left one.
                    Rect imageRect = new Rect(29, 0, 743, ChannelInfoMaxHeight);
                    // The logo may take up to 200x36 of the strip's left end. The returned
                    // rectangle tells where the title and date may start.
                    Rect leftRect = DrawChannelLogo(this.ChannelLogo, new Rect(29, 0, 200, ChannelInfoMaxHeight), dc);
                    if (this.ChannelLogo != null)
                    {
                        // With a logo, the strip starts 29 units after the logo's right edge and
                        // shrinks by the logo width plus that gap, keeping its right edge at 772.
                        // A 180-wide logo gives (238, 0, 534, 36).
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right + 29, imageRect.Top, imageRect.Width - leftRect.Width - 29, imageRect.Height), dc);
                    }
                    else
                    {
                        // Without a logo, DrawChannelLogo returns (0, 0, 29, 36), so the title
                        // strip becomes (29, 0, 714, 36).
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawPages
                    FormattedText pagesText = null;
                    FormattedText titleText = null;
                    FormattedText descText = null;
#region Caculator drawing info
                    // Stacking starts at (771, 479), the last row inside a 29-unit right margin.
                    // With no page text, this point stays as the base for the description.
                    Point pagesPoint = new Point(BitmapSize.Width - 29, 479);
                    if (this.Pages != null && this.Pages != string.Empty)
                    {
                        pagesText = new FormattedText(
                            this.Pages,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            System.Windows.Media.Brushes.White);
                        Rect pagesRect = MeasureStringRect(pagesText, new Typeface("Arial"), 16);
                        // The point moves left by the ink width plus its left offset and up by the
                        // ink height plus its top offset, so drawing at it puts the ink's
                        // bottom-right corner at (771, 479). The extra -5 lifts it further. For
                        // ink 40x14 at offset (1, 4) the point goes to (730, 461), then to 456.
                        pagesPoint.Offset(-pagesRect.Width - pagesRect.X, -pagesRect.Height - pagesRect.Y);
                        pagesPoint.Offset(0, -5);
                    }
                    // The description's ink bottom is placed at pagesPoint.Y, so it sits just
                    // above the page text, or on row 479 when there is none.
                    Point descPoint = new Point(29, pagesPoint.Y);
                    if (this.Description != null && this.Description != string.Empty)
                    {
                        descText = new FormattedText(
                            this.Description,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            20,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.TextAlignment = TextAlignment.Left;
                        descText.MaxTextWidth = BitmapSize.Width - 29 * 2;
                        // 75 units holds two 30-unit lines; a third would end at 90 and is cut.
                        descText.MaxTextHeight = 2 * 30 + 15;
                        Rect descRect = MeasureStringRect(descText, new Typeface("Arial"), 20);
                        // Moves the origin up by the ink height plus top offset so the ink ends at
                        // the old Y. With pagesPoint.Y 456, ink height 55 and offset 4,
                        // descPoint.Y becomes 397.
                        descPoint.Offset(-descRect.X, -descRect.Height - descRect.Y);
                    }
                    // A 16-unit gap separates title from description. Without a description the
                    // gap is measured from pagesPoint.Y.
                    Point titlePoint = new Point(29, descPoint.Y - 16);
                    if (this.Title != null && this.Title != string.Empty)
                    {
                        titleText = new FormattedText(
                            this.Title,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            30,
                            System.Windows.Media.Brushes.White);
                        titleText.LineHeight = 45;
                        titleText.TextAlignment = TextAlignment.Left;
                        titleText.MaxTextWidth = BitmapSize.Width - 29 * 2;
                        // 61 units allows a single 45-unit title line; a second line would need
                        // 90.
                        titleText.MaxTextHeight = 1 * 45 + 16;
                        Rect titleRect = MeasureStringRect(titleText, new Typeface("Arial"), 30);
                        // Continuing the example: 397 - 16 = 381, and a title with ink height 30
                        // at offset 8 moves titlePoint.Y to 343, which becomes the top of the
                        // mask.
                        titlePoint.Offset(-titleRect.X, -titleRect.Height - titleRect.Y);
                    }
#endregion
                    // With a header, both rectangles start one unit under the divider, at y=37.
                    // The free area passed as blankRect ends near titlePoint.Y, so the picture
                    // centres in the space above the text when it fits there.
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        DrawIllustrationEx(this.Illustration,
                            new Rect(0, ChannelInfoMaxHeight + 1, BitmapSize.Width, BitmapSize.Height - ChannelInfoMaxHeight),
                            new Rect(0, ChannelInfoMaxHeight + 1, BitmapSize.Width, titlePoint.Y - ChannelInfoMaxHeight),
                            dc);
                    }
                    else
                    {
                        // Without a header, the picture may use the canvas from the top edge; the
                        // free area is 0 to titlePoint.Y.
                        DrawIllustrationEx(this.Illustration,
                            new Rect(0, 0, BitmapSize.Width, BitmapSize.Height),
                            new Rect(0, 0, BitmapSize.Width, titlePoint.Y),
                            dc);
                    }

                    // The mask, shadow and text appear only when at least one of the three texts
                    // was built. An item with just an illustration and header shows no dark band.
                    if (titleText != null || descText != null || pagesText != null)
                    {
                        // The mask covers rows titlePoint.Y through 479, so its height is 480 -
                        // titlePoint.Y. With titlePoint.Y at 343 it is 137 units tall and is drawn
                        // over whatever part of the picture extends that far.
                        dc.DrawRectangle(this.maskBrush, null, new Rect(0, titlePoint.Y, BitmapSize.Width, 479 - titlePoint.Y + 1));
                        // The shadow's bottom edge sits on the mask's top. It is drawn after the
                        // illustration so it overlays it.
                        dc.DrawImage(this.HorizontalMaskShadow, new Rect(0, titlePoint.Y - this.HorizontalMaskShadow.PixelHeight, BitmapSize.Width, this.HorizontalMaskShadow.PixelHeight));

                        // The texts are drawn last, so they land on top of the mask.
                        if (titleText != null)
                        {
                            dc.DrawText(titleText, titlePoint);
                        }
                        if (descText != null)
                        {
                            dc.DrawText(descText, descPoint);
                        }
                        if (pagesText != null)
                        {
                            dc.DrawText(pagesText, pagesPoint);
                        }
                    }
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L2H)
                {
                    // Large-picture split layout: background, then a full-canvas template, then
                    // header, picture box (19,54)-(384,458) on the left, and a two-line white
                    // 30-unit title and ten-line description in a 337-wide column from x=435.
                    // Pages are anchored at (771, 474).
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // Templates are decoded from embedded resources on every render, unlike the
                    // shadow images cached by the constructor. The image is drawn before the
                    // header so the band covers its top rows.
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L2H.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    // Same header band rule as L1H. It is drawn after the template, so it hides
                    // the template's top 36 rows whenever it appears.
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    // The header strip geometry is identical in every horizontal layout, so
                    // changes to spacing have to be repeated in each branch of both render
                    // methods.
                    Rect imageRect = new Rect(29, 0, 743, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(this.ChannelLogo, new Rect(29, 0, 200, ChannelInfoMaxHeight), dc);
                    if (this.ChannelLogo != null)
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right + 29, imageRect.Top, imageRect.Width - leftRect.Width - 29, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawIllustration
                    DrawIllustration(this.Illustration,
                        new Rect(new Point(19, 54), new Point(384, 458)),
                        dc);
                    //DrawTitle
                    DrawTitle(this.Title,
                        new Typeface("Arial"), 30, 45, 2,
                        System.Windows.Media.Brushes.White,
                        new Rect(435, 64, 337, 75),
                        dc);
                    //DrawDescription
                    DrawDescription(this.Description,
                        new Typeface("Arial"), 20, 30, 10,
                        System.Windows.Media.Brushes.White,
                        new Rect(435, 160, 337, 290),
                        dc);
                    //DrawPages
                    DrawPages(this.Pages, new Point(771, 474), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L3H)
                {
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L3H.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(29, 0, 743, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(this.ChannelLogo, new Rect(29, 0, 200, ChannelInfoMaxHeight), dc);
                    if (this.ChannelLogo != null)
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right + 29, imageRect.Top, imageRect.Width - leftRect.Width - 29, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawIllustration
                    DrawIllustration(this.Illustration,
                        new Rect(new Point(29, 36), new Point(229, 236)),
                        dc);
                    //DrawTitle
                    DrawTitle(this.Title,
                        new Typeface("Arial"), 40, 60, 2,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(253, 89), new Point(771, 187)),
                        dc);
                    //DrawDescription
                    DrawDescription(this.Description,
                        new Typeface("Arial"), 20, 30, 7,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(29, 259), new Point(771, 459)),
                        dc);
                    //DrawPages
                    DrawPages(this.Pages, new Point(771, 476), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L4H)
                {
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L4H.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(29, 0, 743, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(this.ChannelLogo, new Rect(29, 0, 200, ChannelInfoMaxHeight), dc);
                    if (this.ChannelLogo != null)
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right + 29, imageRect.Top, imageRect.Width - leftRect.Width - 29, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }

                    //DrawTitle
                    DrawTitle(this.Title,
                        new Typeface("Arial"), 40, 60, 2,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(29, 68), new Point(771, 167)),
                        dc);
                    //DrawDescription
                    DrawDescription(this.Description,
                        new Typeface("Arial"), 20, 30, 8,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(29, 222), new Point(771, 449)),
                        dc);
                    //DrawPages
                    DrawPages(this.Pages, new Point(771, 474), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L5H)
                {
                    // Text-only layout for short or missing descriptions. It gives the title more
                    // room: 45-unit black text, up to three 80-unit lines, centred in
                    // (29,93)-(771,296), with up to three description lines from y=377.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L5H.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(29, 0, 743, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(this.ChannelLogo, new Rect(29, 0, 200, ChannelInfoMaxHeight), dc);
                    if (this.ChannelLogo != null)
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right + 29, imageRect.Top, imageRect.Width - leftRect.Width - 29, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawTitle
                    DrawTitle(this.Title,
                        new Typeface("Arial"), 45, 80, 3,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(29, 93), new Point(771, 296)),
                        dc);
                    //DrawDescription
                    DrawDescription(this.Description,
                        new Typeface("Arial"), 20, 30, 3,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(29, 377), new Point(771, 457)),
                        dc);
                    //DrawPages
                    DrawPages(this.Pages, new Point(771, 474), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L1V)
                {
                    // Portrait full-bleed layout. It stacks text bottom-up like L1H but with
                    // 18/20-unit margins, allows four description lines and two title lines, and
                    // positions text by FormattedText box sizes rather than by ink bounds.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White,null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight-0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    // Vertical header strip: from x=20, 443 units wide, ending at 463.
                    Rect imageRect = new Rect(20, 0, 443, ChannelInfoMaxHeight);
                    // The logo may take up to 130x36. Without one, the returned rectangle is (0,
                    // 0, 20, 36) and the strip becomes (20, 0, 423, 36).
                    Rect leftRect = DrawChannelLogo(this.ChannelLogo, new Rect(20, 0, 130, ChannelInfoMaxHeight), dc);
                    if (this.ChannelLogo != null)
                    {
                        // The vertical gap after the logo is 10 units. A 100-wide logo gives (130,
                        // 0, 333, 36), whose right edge is still 463.
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right + 10, imageRect.Top, imageRect.Width - leftRect.Width - 10, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }

                    //DrawPages
                    FormattedText pagesText = null;
                    FormattedText titleText = null;
                    FormattedText descText = null;
#region Caculator drawing info
                    // Starts at (462, 799), 18 units in from the right edge on the last row.
                    Point pagesPoint = new Point(BitmapSize.Width - 18, 799);
                    if (this.Pages != null && this.Pages != string.Empty)
                    {
                        pagesText = new FormattedText(
                            this.Pages,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            System.Windows.Media.Brushes.White);
                        // Uses the full layout box instead of ink bounds. A 40x18 box gives an
                        // origin of (422, 781).
                        pagesPoint = new Point(BitmapSize.Width - 18 - pagesText.Width, 799 - pagesText.Height);
                    }
                    // The description is stacked on the page text's origin, or on row 799 when
                    // there is no page text.
                    Point descPoint = new Point(20, pagesPoint.Y);
                    if (this.Description != null && this.Description != string.Empty)
                    {
                        descText = new FormattedText(
                            this.Description,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            20,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.TextAlignment = TextAlignment.Left;
                        descText.MaxTextWidth = BitmapSize.Width - 19 * 2;
                        descText.MaxTextHeight = 5 * 30 - 1;
                        // Moves up by a 15-unit gap plus the whole layout height. A four-line
                        // description, 120 units, starting from 781 gives 781 - 15 - 120 = 646.
                        descPoint.Offset(0, -15 - descText.Height);
                    }
                    // Unlike L1H, there is no extra gap when the title is missing; the mask then
                    // starts at the description's origin.
                    Point titlePoint = new Point(20, descPoint.Y);
                    if (this.Title != null && this.Title != string.Empty)
                    {
                        titleText = new FormattedText(
                            this.Title,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            30,
                            System.Windows.Media.Brushes.White);
                        titleText.LineHeight = 45;
                        titleText.TextAlignment = TextAlignment.Left;
                        titleText.MaxTextWidth = BitmapSize.Width - 19 * 2;
                        // 134 units holds two 45-unit lines; a third would end at 135.
                        titleText.MaxTextHeight = 3 * 45 - 1;
                        // Moves up by a 14-unit gap plus the title height. A two-line title (90)
                        // from 646 ends at 542.
                        titlePoint.Offset(0, -14 - titleText.Height);
                    }
#endregion
                    // The same header-dependent split as L1H. In the example with a header, the
                    // free area runs from y=37 with height 542 - 36.
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        DrawIllustrationEx(this.Illustration,
                            new Rect(0, ChannelInfoMaxHeight + 1, BitmapSize.Width, BitmapSize.Height - ChannelInfoMaxHeight),
                            new Rect(0, ChannelInfoMaxHeight + 1, BitmapSize.Width, titlePoint.Y - ChannelInfoMaxHeight),
                            dc);
                    }
                    else
                    {
                        DrawIllustrationEx(this.Illustration,
                            new Rect(0, 0, BitmapSize.Width, BitmapSize.Height),
                            new Rect(0, 0, BitmapSize.Width, titlePoint.Y),
                            dc);
                    }
                    // This checks whether the FormattedText objects exist, so empty strings, which
                    // never create them, do not produce a mask.
                    if (titleText != null || descText != null || pagesText != null)
                    {
                        // Mask rows titlePoint.Y through 799; at 542 that is 258 units tall.
                        dc.DrawRectangle(this.maskBrush, null, new Rect(0, titlePoint.Y, BitmapSize.Width, 799 - titlePoint.Y + 1));
                        dc.DrawImage(this.VerticalMaskShadow, new Rect(0, titlePoint.Y - this.VerticalMaskShadow.PixelHeight, BitmapSize.Width, this.VerticalMaskShadow.PixelHeight));

                        if (titleText != null)
                        {
                            dc.DrawText(titleText, titlePoint);
                        }
                        if (descText != null)
                        {
                            dc.DrawText(descText, descPoint);
                        }
                        if (pagesText != null)
                        {
                            // The page text is drawn 7 units above the origin that the description
                            // and title were stacked from. Those positions were computed before
                            // this shift and do not include it.
                            dc.DrawText(pagesText, new Point(pagesPoint.X,pagesPoint.Y-7));
                        }
                    }
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L2V)
                {
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L2V.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    // Header geometry as in L1V: a 443-wide strip from x=20, with the logo limited
                    // to 130x36.
                    Rect imageRect = new Rect(20, 0, 443, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(this.ChannelLogo, new Rect(20, 0, 130, ChannelInfoMaxHeight), dc);
                    if (this.ChannelLogo != null)
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right + 10, imageRect.Top, imageRect.Width - leftRect.Width - 10, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }

                    //DrawIllustration
                    DrawIllustration(this.Illustration,
                        new Rect(new Point(20, 52), new Point(462, 416)),
                        dc);
                    //DrawTitle
                    DrawTitle(this.Title,
                        new Typeface("Arial"), 30, 45, 2,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(20, 466), new Point(462, 541)),
                        dc);
                    //DrawDescription
                    DrawDescription(this.Description,
                        new Typeface("Arial"), 20, 30, 7,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(20, 569), new Point(462, 764)),
                        dc);
                    //DrawPages
                    DrawPages(this.Pages, new Point(462, 789), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L3V)
                {
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L3V.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(20, 0, 443, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(this.ChannelLogo, new Rect(20, 0, 130, ChannelInfoMaxHeight), dc);
                    if (this.ChannelLogo != null)
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right + 10, imageRect.Top, imageRect.Width - leftRect.Width - 10, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }

                    //DrawIllustration
                    DrawIllustration(this.Illustration,
                        new Rect(new Point(134, 36), new Point(334, 235)),
                        dc);
                    //DrawTitle
                    DrawTitle(this.Title,
                        new Typeface("Arial"), 40, 60, 2,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(20, 255), new Point(462, 353)),
                        dc);
                    //DrawDescription
                    DrawDescription(this.Description,
                        new Typeface("Arial"), 20, 30, 13,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(20, 389), new Point(462, 769)),
                        dc);
                    //DrawPages
                    DrawPages(this.Pages, new Point(462, 792), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L4V)
                {
                    // Text-only portrait layout for long descriptions. A black title of up to
                    // three 60-unit lines is centred in (20,74)-(462,233) and up to sixteen
                    // description lines run from y=295.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L4V.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(20, 0, 443, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(this.ChannelLogo, new Rect(20, 0, 130, ChannelInfoMaxHeight), dc);
                    if (this.ChannelLogo != null)
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right + 10, imageRect.Top, imageRect.Width - leftRect.Width - 10, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawTitle
                    DrawTitle(this.Title,
                        new Typeface("Arial"), 40, 60, 3,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(20, 74), new Point(462, 233)),
                        dc);
                    //DrawDescription
                    DrawDescription(this.Description,
                        new Typeface("Arial"), 20, 30, 16,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(20, 295), new Point(462, 763)),
                        dc);
                    //DrawPages
                    DrawPages(this.Pages, new Point(462, 789), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L5V)
                {
                    // Text-only portrait layout for short descriptions. A 43-unit black title of
                    // up to five 60-unit lines is centred in the tall box (20,76)-(462,487), and
                    // up to five description lines run from y=574.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L5V.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (this.ChannelLogo != null ||
                        (this.PublishDate != null && this.PublishDate != string.Empty) ||
                        (this.ChannelTitle != null && this.ChannelTitle != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(20, 0, 443, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(this.ChannelLogo, new Rect(20, 0, 130, ChannelInfoMaxHeight), dc);
                    if (this.ChannelLogo != null)
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right + 10, imageRect.Top, imageRect.Width - leftRect.Width - 10, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(this.ChannelTitle, this.PublishDate, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawTitle
                    DrawTitle(this.Title,
                        new Typeface("Arial"), 43, 60, 5,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(20, 76), new Point(462, 487)),
                        dc);
                    //DrawDescription
                    DrawDescription(this.Description,
                        new Typeface("Arial"), 20, 30, 5,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(20, 574), new Point(462, 745)),
                        dc);
                    //DrawPages
                    DrawPages(this.Pages, new Point(462, 789), dc);
                }
            }

            // Rasterises the recorded visual at 1 unit per pixel. The visual is drawn at its own
            // coordinates, so content outside the canvas is simply clipped.
            bitmap.Render(drawingVisual);
            return bitmap;
        }
        #endregion

        #region Dispacher

        /// <summary>
        /// Renders only from the fields of info; Mode and the instance properties are ignored. It
        /// records into a fresh DrawingGroup, rasterises it through an Image element and returns a
        /// new MemoryStream holding a BMP file, positioned at 0 and owned by the caller. Layout
        /// selection repeats Render's rules with the same thresholds.
        /// </summary>
        public MemoryStream Render_Dispacher(RSSLayoutInfo info)
        {
            // A new group is required each call. At the end of the previous call, freezing dImage
            // also froze the group it wraps, and a frozen group cannot be opened again.
            visual = new DrawingGroup();

            Size BitmapSize;
            Typeface typeface = new Typeface("Arial");
            const double DefaultDescriptionEmSize = 20;
            // The same selection tree as Render, applied to info. The thresholds are 90 and 150
            // without an illustration, 60 and 120 with one, and the 200-pixel size test.
            if (info.m_illustrationInfo == null)
            {
                if (info.m_modeInfo == RSS_MODE.HORIZONTAL)
                {
                    double width = 800 - 29 * 2;
                    // A null description skips measurement; empty text is measured and ends under
                    // the threshold, so both lead to L5H.
                    if (info.m_descriptionInfo == null)
                    {
                        m_internalMode = RSS_INTERNAL_MODE.L5H;
                    }
                    else
                    {
                        FormattedText descText = new FormattedText(
                            info.m_descriptionInfo,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            typeface,
                            DefaultDescriptionEmSize,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.MaxTextWidth = width;
                        // The ink height of the complete wrapped text, taken before any line cap,
                        // decides the layout. A change to the description font or line height here
                        // should match the drawing code, or measurement and rendering will
                        // disagree.
                        Rect rect = MeasureStringRect(descText, typeface, DefaultDescriptionEmSize);
                        // Fewer than three lines' worth (90 units) keeps the big-title L5H,
                        // otherwise L4H.
                        if (rect.Height < 3 * 30)
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L5H;
                        }
                        else
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L4H;
                        }
                    }
                    BitmapSize = new Size(800, 480);
                }
                else
                {
                    double width = 480 - 19 * 2;
                    if (info.m_descriptionInfo == null)
                    {
                        m_internalMode = RSS_INTERNAL_MODE.L5V;
                    }
                    else
                    {
                        FormattedText descText = new FormattedText(
                            info.m_descriptionInfo,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            typeface,
                            DefaultDescriptionEmSize,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.MaxTextWidth = width;
                        Rect rect = MeasureStringRect(descText, typeface, DefaultDescriptionEmSize);
                        // At 442 units of width, text reaching five lines (150) moves to L4V.
                        if (rect.Height < 5 * 30)
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L5V;
                        }
                        else
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L4V;
                        }
                    }
                    BitmapSize = new Size(480, 800);
                }
            }
            else
            {
                if (info.m_modeInfo == RSS_MODE.HORIZONTAL)
                {
                    double width = 800 - 29 * 2;
                    if (info.m_descriptionInfo == null)
                    {
                        m_internalMode = RSS_INTERNAL_MODE.L1H;
                    }
                    else
                    {
                        FormattedText descText = new FormattedText(
                            info.m_descriptionInfo,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            typeface,
                            DefaultDescriptionEmSize,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.MaxTextWidth = width;
                        Rect rect = MeasureStringRect(descText, typeface, DefaultDescriptionEmSize);
                        // Up to about two lines stays on the full-bleed L1H.
                        if (rect.Height < 2 * 30)
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L1H;
                        }
                        else
                        {
                            // Either side over 200 counts as large. 300x150 gets L2H because its
                            // width exceeds 200, while 200x200 stays on L3H.
                            if (info.m_illustrationInfo.PixelWidth > 200 || info.m_illustrationInfo.PixelHeight > 200)
                            {
                                m_internalMode = RSS_INTERNAL_MODE.L2H;
                            }
                            else
                            {
                                m_internalMode = RSS_INTERNAL_MODE.L3H;
                            }
                        }
                    }

                    BitmapSize = new Size(800, 480);
                }
                else
                {
                    double width = 480 - 19 * 2;
                    if (info.m_descriptionInfo == null)
                    {
                        m_internalMode = RSS_INTERNAL_MODE.L1V;
                    }
                    else
                    {
                        FormattedText descText = new FormattedText(
                            info.m_descriptionInfo,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            typeface,
                            DefaultDescriptionEmSize,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.MaxTextWidth = width;
                        Rect rect = MeasureStringRect(descText, typeface, DefaultDescriptionEmSize);
                        // The four-line limit (120) matches the L1V description cap of 149 units.
                        if (rect.Height < 4 * 30)
                        {
                            m_internalMode = RSS_INTERNAL_MODE.L1V;
                        }
                        else
                        {
                            // Same size rule as landscape, choosing L2V or L3V.
                            if (info.m_illustrationInfo.PixelWidth > 200 || info.m_illustrationInfo.PixelHeight > 200)
                            {
                                m_internalMode = RSS_INTERNAL_MODE.L2V;
                            }
                            else
                            {
                                m_internalMode = RSS_INTERNAL_MODE.L3V;
                            }
                        }
                    }
                    BitmapSize = new Size(480, 800);
                }
            }

            // Allocated before drawing. BitmapSize from the selection step fixes its pixel size at
            // 96 DPI.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(Convert.ToInt32(BitmapSize.Width), Convert.ToInt32(BitmapSize.Height), 96, 96, PixelFormats.Default);
            // Open replaces the group's content with what is drawn in this block, and the content
            // is committed when the context is disposed.
            using (DrawingContext dc = visual.Open())
            {
                // Mirrors Render's L1H geometry using the info fields, including bottom-up
                // stacking, the 16-unit title gap and the header-dependent illustration area. The
                // mask condition is the only difference.
                if (m_internalMode == RSS_INTERNAL_MODE.L1H)
                {
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(29, 0, 743, ChannelInfoMaxHeight);
                    // The logo may take up to 200x36 at x=29. The returned rectangle positions the
                    // channel title strip.
                    Rect leftRect = DrawChannelLogo(info.m_channelLogoInfo, new Rect(29, 0, 200, ChannelInfoMaxHeight), dc);
                    if (info.m_channelLogoInfo != null)
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right + 29, imageRect.Top, imageRect.Width - leftRect.Width - 29, imageRect.Height), dc);
                    }
                    else
                    {
                        // Without a logo, the strip is (29, 0, 714, 36) because the returned
                        // rectangle spans x=0 to 29.
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawPages
                    FormattedText pagesText = null;
                    FormattedText titleText = null;
                    FormattedText descText = null;
                    #region Caculator drawing info
                    Point pagesPoint = new Point(BitmapSize.Width - 29, 479);
                    if (info.m_pagesInfo != null && info.m_pagesInfo != string.Empty)
                    {
                        pagesText = new FormattedText(
                            info.m_pagesInfo,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            System.Windows.Media.Brushes.White);
                        Rect pagesRect = MeasureStringRect(pagesText, new Typeface("Arial"), 16);
                        // Places the page text's ink bottom-right at (771, 479) before the extra
                        // 5-unit lift. Ink 60x14 at offset (2, 4) gives (709, 461), then 456.
                        pagesPoint.Offset(-pagesRect.Width - pagesRect.X, -pagesRect.Height - pagesRect.Y);
                        pagesPoint.Offset(0, -5);
                    }
                    Point descPoint = new Point(29, pagesPoint.Y);
                    if (info.m_descriptionInfo != null && info.m_descriptionInfo != string.Empty)
                    {
                        descText = new FormattedText(
                            info.m_descriptionInfo,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            20,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.TextAlignment = TextAlignment.Left;
                        descText.MaxTextWidth = BitmapSize.Width - 29 * 2;
                        // Description text longer than two 30-unit lines is cut; selection already
                        // routes longer descriptions to L2H or L3H.
                        descText.MaxTextHeight = 2 * 30 + 15;
                        Rect descRect = MeasureStringRect(descText, new Typeface("Arial"), 20);
                        descPoint.Offset(-descRect.X, -descRect.Height - descRect.Y);
                    }
                    Point titlePoint = new Point(29, descPoint.Y - 16);
                    if (info.m_titleInfo != null && info.m_titleInfo != string.Empty)
                    {
                        titleText = new FormattedText(
                            info.m_titleInfo,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            30,
                            System.Windows.Media.Brushes.White);
                        titleText.LineHeight = 45;
                        titleText.TextAlignment = TextAlignment.Left;
                        titleText.MaxTextWidth = BitmapSize.Width - 29 * 2;
                        // One 45-unit title line fits in 61 units.
                        titleText.MaxTextHeight = 1 * 45 + 16;
                        Rect titleRect = MeasureStringRect(titleText, new Typeface("Arial"), 30);
                        titlePoint.Offset(-titleRect.X, -titleRect.Height - titleRect.Y);
                    }
                    #endregion
                    // m_illustrationInfo is non-null here because L1H is reachable only through
                    // the non-null illustration branch, so DrawIllustrationEx can read its pixel
                    // size.
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        DrawIllustrationEx(info.m_illustrationInfo,
                            new Rect(0, ChannelInfoMaxHeight + 1, BitmapSize.Width, BitmapSize.Height - ChannelInfoMaxHeight),
                            new Rect(0, ChannelInfoMaxHeight + 1, BitmapSize.Width, titlePoint.Y - ChannelInfoMaxHeight),
                            dc);
                    }
                    else
                    {
                        DrawIllustrationEx(info.m_illustrationInfo,
                            new Rect(0, 0, BitmapSize.Width, BitmapSize.Height),
                            new Rect(0, 0, BitmapSize.Width, titlePoint.Y),
                            dc);
                    }

                    // Unlike Render, this tests the raw strings. A non-null but empty title,
                    // description or pages value draws the mask and shadow even though no text is
                    // drawn.
                    if (info.m_titleInfo != null || info.m_descriptionInfo != null || info.m_pagesInfo != null)
                    {
                        // Mask height 480 - titlePoint.Y, covering the text block down to the last
                        // row.
                        dc.DrawRectangle(this.maskBrush, null, new Rect(0, titlePoint.Y, BitmapSize.Width, 479 - titlePoint.Y + 1));
                        dc.DrawImage(this.HorizontalMaskShadow, new Rect(0, titlePoint.Y - this.HorizontalMaskShadow.PixelHeight, BitmapSize.Width, this.HorizontalMaskShadow.PixelHeight));

                        if (titleText != null)
                        {
                            dc.DrawText(titleText, titlePoint);
                        }
                        if (descText != null)
                        {
                            dc.DrawText(descText, descPoint);
                        }
                        if (pagesText != null)
                        {
                            dc.DrawText(pagesText, pagesPoint);
                        }
                    }
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L2H)
                {
                    // Same large-picture layout as Render's L2H. Draw order is template, header
                    // band, logo and header text, picture, title, description, pages, so each
                    // later item appears over the earlier ones.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // The resource name must match an embedded file; the template is decoded again
                    // on every call.
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L2H.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    // The header is drawn after the template so it covers the template's top rows
                    // whenever logo, date or channel title has content.
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    // The same horizontal strip as every landscape branch: x 29 to 772.
                    Rect imageRect = new Rect(29, 0, 743, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(info.m_channelLogoInfo, new Rect(29, 0, 200, ChannelInfoMaxHeight), dc);
                    if (info.m_channelLogoInfo != null)
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right + 29, imageRect.Top, imageRect.Width - leftRect.Width - 29, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawIllustration
                    DrawIllustration(info.m_illustrationInfo,
                        new Rect(new Point(19, 54), new Point(384, 458)),
                        dc);
                    //DrawTitle
                    DrawTitle(info.m_titleInfo,
                        new Typeface("Arial"), 30, 45, 2,
                        System.Windows.Media.Brushes.White,
                        new Rect(435, 64, 337, 75),
                        dc);
                    //DrawDescription
                    DrawDescription(info.m_descriptionInfo,
                        new Typeface("Arial"), 20, 30, 10,
                        System.Windows.Media.Brushes.White,
                        new Rect(435, 160, 337, 290),
                        dc);
                    //DrawPages
                    DrawPages(info.m_pagesInfo, new Point(771, 474), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L3H)
                {
                    // Small-picture landscape layout with the same geometry as Render's L3H. The
                    // picture is fitted into the 200x200 box with its 10-unit glow margin, leaving
                    // 180x180 for the image.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L3H.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(29, 0, 743, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(info.m_channelLogoInfo, new Rect(29, 0, 200, ChannelInfoMaxHeight), dc);
                    if (info.m_channelLogoInfo != null)
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right + 29, imageRect.Top, imageRect.Width - leftRect.Width - 29, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawIllustration
                    DrawIllustration(info.m_illustrationInfo,
                        new Rect(new Point(29, 36), new Point(229, 236)),
                        dc);
                    //DrawTitle
                    DrawTitle(info.m_titleInfo,
                        new Typeface("Arial"), 40, 60, 2,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(253, 89), new Point(771, 187)),
                        dc);
                    //DrawDescription
                    DrawDescription(info.m_descriptionInfo,
                        new Typeface("Arial"), 20, 30, 7,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(29, 259), new Point(771, 459)),
                        dc);
                    //DrawPages
                    DrawPages(info.m_pagesInfo, new Point(771, 476), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L4H)
                {
                    // Text-only long-description landscape layout. No picture helper is called,
                    // which is why a null illustration can reach this branch.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L4H.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(29, 0, 743, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(info.m_channelLogoInfo, new Rect(29, 0, 200, ChannelInfoMaxHeight), dc);
                    if (info.m_channelLogoInfo != null)
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right + 29, imageRect.Top, imageRect.Width - leftRect.Width - 29, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }

                    //DrawTitle
                    DrawTitle(info.m_titleInfo,
                        new Typeface("Arial"), 40, 60, 2,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(29, 68), new Point(771, 167)),
                        dc);
                    //DrawDescription
                    DrawDescription(info.m_descriptionInfo,
                        new Typeface("Arial"), 20, 30, 8,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(29, 222), new Point(771, 449)),
                        dc);
                    //DrawPages
                    DrawPages(info.m_pagesInfo, new Point(771, 474), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L5H)
                {
                    // Text-only short-description landscape layout. This is also where an item
                    // with no illustration and no description lands.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L5H.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(29, 0, 743, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(info.m_channelLogoInfo, new Rect(29, 0, 200, ChannelInfoMaxHeight), dc);
                    if (info.m_channelLogoInfo != null)
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right + 29, imageRect.Top, imageRect.Width - leftRect.Width - 29, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawTitle
                    DrawTitle(info.m_titleInfo,
                        new Typeface("Arial"), 45, 80, 3,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(29, 93), new Point(771, 296)),
                        dc);
                    //DrawDescription
                    DrawDescription(info.m_descriptionInfo,
                        new Typeface("Arial"), 20, 30, 3,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(29, 377), new Point(771, 457)),
                        dc);
                    //DrawPages
                    DrawPages(info.m_pagesInfo, new Point(771, 474), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L1V)
                {
                    // Portrait full-bleed layout. Here the mask condition checks the FormattedText
                    // objects, so empty strings do not draw a mask, which differs from the L1H
                    // branch above.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(20, 0, 443, ChannelInfoMaxHeight);
                    // Logo limited to 130x36 at x=20. A 100-wide logo leaves the strip (130, 0,
                    // 333, 36) after the 10-unit gap.
                    Rect leftRect = DrawChannelLogo(info.m_channelLogoInfo, new Rect(20, 0, 130, ChannelInfoMaxHeight), dc);
                    if (info.m_channelLogoInfo != null)
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right + 10, imageRect.Top, imageRect.Width - leftRect.Width - 10, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }

                    //DrawPages
                    FormattedText pagesText = null;
                    FormattedText titleText = null;
                    FormattedText descText = null;
                    #region Caculator drawing info
                    Point pagesPoint = new Point(BitmapSize.Width - 18, 799);
                    if (info.m_pagesInfo != null && info.m_pagesInfo != string.Empty)
                    {
                        pagesText = new FormattedText(
                            info.m_pagesInfo,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            System.Windows.Media.Brushes.White);
                        // Uses box width and height, not ink bounds. A 36x18 box gives (426, 781).
                        pagesPoint = new Point(BitmapSize.Width - 18 - pagesText.Width, 799 - pagesText.Height);
                    }
                    Point descPoint = new Point(20, pagesPoint.Y);
                    if (info.m_descriptionInfo != null && info.m_descriptionInfo != string.Empty)
                    {
                        descText = new FormattedText(
                            info.m_descriptionInfo,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            20,
                            System.Windows.Media.Brushes.White);
                        descText.LineHeight = 30;
                        descText.TextAlignment = TextAlignment.Left;
                        descText.MaxTextWidth = BitmapSize.Width - 19 * 2;
                        descText.MaxTextHeight = 5 * 30 - 1;
                        // From 781, a three-line description (90) moves up to 781 - 15 - 90 = 676.
                        descPoint.Offset(0, -15 - descText.Height);
                    }
                    Point titlePoint = new Point(20, descPoint.Y);
                    if (info.m_titleInfo != null && info.m_titleInfo != string.Empty)
                    {
                        titleText = new FormattedText(
                            info.m_titleInfo,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            30,
                            System.Windows.Media.Brushes.White);
                        titleText.LineHeight = 45;
                        titleText.TextAlignment = TextAlignment.Left;
                        titleText.MaxTextWidth = BitmapSize.Width - 19 * 2;
                        titleText.MaxTextHeight = 3 * 45 - 1;
                        // A one-line title (45) from 676 ends at 617, which becomes the mask top.
                        titlePoint.Offset(0, -14 - titleText.Height);
                    }
                    #endregion
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        DrawIllustrationEx(info.m_illustrationInfo,
                            new Rect(0, ChannelInfoMaxHeight + 1, BitmapSize.Width, BitmapSize.Height - ChannelInfoMaxHeight),
                            new Rect(0, ChannelInfoMaxHeight + 1, BitmapSize.Width, titlePoint.Y - ChannelInfoMaxHeight),
                            dc);
                    }
                    else
                    {
                        DrawIllustrationEx(info.m_illustrationInfo,
                            new Rect(0, 0, BitmapSize.Width, BitmapSize.Height),
                            new Rect(0, 0, BitmapSize.Width, titlePoint.Y),
                            dc);
                    }
                    // The mask appears only when some text object was built.
                    if (titleText != null || descText != null || pagesText != null)
                    {
                        dc.DrawRectangle(this.maskBrush, null, new Rect(0, titlePoint.Y, BitmapSize.Width, 799 - titlePoint.Y + 1));
                        dc.DrawImage(this.VerticalMaskShadow, new Rect(0, titlePoint.Y - this.VerticalMaskShadow.PixelHeight, BitmapSize.Width, this.VerticalMaskShadow.PixelHeight));

                        if (titleText != null)
                        {
                            dc.DrawText(titleText, titlePoint);
                        }
                        if (descText != null)
                        {
                            dc.DrawText(descText, descPoint);
                        }
                        if (pagesText != null)
                        {
                            // Page text drawn 7 units above its stacking origin, as in Render's
                            // L1V.
                            dc.DrawText(pagesText, new Point(pagesPoint.X, pagesPoint.Y - 7));
                        }
                    }
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L2V)
                {
                    // Large-picture portrait layout with the same geometry as Render's L2V.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L2V.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(20, 0, 443, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(info.m_channelLogoInfo, new Rect(20, 0, 130, ChannelInfoMaxHeight), dc);
                    if (info.m_channelLogoInfo != null)
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right + 10, imageRect.Top, imageRect.Width - leftRect.Width - 10, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }

                    //DrawIllustration
                    DrawIllustration(info.m_illustrationInfo,
                        new Rect(new Point(20, 52), new Point(462, 416)),
                        dc);
                    //DrawTitle
                    DrawTitle(info.m_titleInfo,
                        new Typeface("Arial"), 30, 45, 2,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(20, 466), new Point(462, 541)),
                        dc);
                    //DrawDescription
                    DrawDescription(info.m_descriptionInfo,
                        new Typeface("Arial"), 20, 30, 7,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(20, 569), new Point(462, 764)),
                        dc);
                    //DrawPages
                    DrawPages(info.m_pagesInfo, new Point(462, 789), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L3V)
                {
                    // Small-picture portrait layout with the same geometry as Render's L3V. The
                    // 200x199 box leaves 180x179 after the glow margin.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L3V.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(20, 0, 443, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(info.m_channelLogoInfo, new Rect(20, 0, 130, ChannelInfoMaxHeight), dc);
                    if (info.m_channelLogoInfo != null)
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right + 10, imageRect.Top, imageRect.Width - leftRect.Width - 10, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }

                    //DrawIllustration
                    DrawIllustration(info.m_illustrationInfo,
                        new Rect(new Point(134, 36), new Point(334, 235)),
                        dc);
                    //DrawTitle
                    DrawTitle(info.m_titleInfo,
                        new Typeface("Arial"), 40, 60, 2,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(20, 255), new Point(462, 353)),
                        dc);
                    //DrawDescription
                    DrawDescription(info.m_descriptionInfo,
                        new Typeface("Arial"), 20, 30, 13,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(20, 389), new Point(462, 769)),
                        dc);
                    //DrawPages
                    DrawPages(info.m_pagesInfo, new Point(462, 792), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L4V)
                {
                    // Text-only long-description portrait layout; nothing here reads the
                    // illustration.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L4V.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(20, 0, 443, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(info.m_channelLogoInfo, new Rect(20, 0, 130, ChannelInfoMaxHeight), dc);
                    if (info.m_channelLogoInfo != null)
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right + 10, imageRect.Top, imageRect.Width - leftRect.Width - 10, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawTitle
                    DrawTitle(info.m_titleInfo,
                        new Typeface("Arial"), 40, 60, 3,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(20, 74), new Point(462, 233)),
                        dc);
                    //DrawDescription
                    DrawDescription(info.m_descriptionInfo,
                        new Typeface("Arial"), 20, 30, 16,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(20, 295), new Point(462, 763)),
                        dc);
                    //DrawPages
                    DrawPages(info.m_pagesInfo, new Point(462, 789), dc);
                }
                else if (m_internalMode == RSS_INTERNAL_MODE.L5V)
                {
                    // Text-only short-description portrait layout, also used when both
                    // illustration and description are null.
                    dc.DrawRectangle(this.backgroundBrush, null, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("NewsRSSPlugin.Images.L5V.png");
                    image.EndInit();
                    dc.DrawImage(image, new Rect(0, 0, BitmapSize.Width, BitmapSize.Height));
                    image.Freeze();
                    if (info.m_channelLogoInfo != null ||
                        (info.m_publishDateInfo != null && info.m_publishDateInfo != string.Empty) ||
                        (info.m_channelTitleInfo != null && info.m_channelTitleInfo != string.Empty))
                    {
                        Rect rect = new Rect(0, 0, BitmapSize.Width, ChannelInfoMaxHeight);
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, rect);
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { -0.5, BitmapSize.Width - 0.5 },
                            new double[] { -0.5, ChannelInfoMaxHeight - 0.5 }));
                        dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1), new Point(0, ChannelInfoMaxHeight), new Point(BitmapSize.Width, ChannelInfoMaxHeight));
                        dc.Pop();
                    }

                    Rect imageRect = new Rect(20, 0, 443, ChannelInfoMaxHeight);
                    Rect leftRect = DrawChannelLogo(info.m_channelLogoInfo, new Rect(20, 0, 130, ChannelInfoMaxHeight), dc);
                    if (info.m_channelLogoInfo != null)
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right + 10, imageRect.Top, imageRect.Width - leftRect.Width - 10, imageRect.Height), dc);
                    }
                    else
                    {
                        DrawChannelTitlePubDate(info.m_channelTitleInfo, info.m_publishDateInfo, new Rect(leftRect.Right, imageRect.Top, imageRect.Width - leftRect.Width, imageRect.Height), dc);
                    }
                    //DrawTitle
                    DrawTitle(info.m_titleInfo,
                        new Typeface("Arial"), 43, 60, 5,
                        System.Windows.Media.Brushes.Black,
                        new Rect(new Point(20, 76), new Point(462, 487)),
                        dc);
                    //DrawDescription
                    DrawDescription(info.m_descriptionInfo,
                        new Typeface("Arial"), 20, 30, 5,
                        System.Windows.Media.Brushes.White,
                        new Rect(new Point(20, 574), new Point(462, 745)),
                        dc);
                    //DrawPages
                    DrawPages(info.m_pagesInfo, new Point(462, 789), dc);
                }
            }
            
            // Wraps the finished group as an ImageSource. Freezing dImage freezes the group too,
            // which is why the next call starts with a new group.
            dImage = new DrawingImage(visual);
            // A new Image element is created per call to host the drawing. It is never placed in a
            // window; it only acts as a visual for RenderTargetBitmap.
            im = new System.Windows.Controls.Image();
            dImage.Freeze();
            im.Source = dImage;
            // Gives the element a layout size equal to the canvas at origin (0,0), which it needs
            // before it can be rendered. The Image stretches the drawing's overall bounds into
            // this size. The background rectangle spans exactly the canvas, so nothing drawn
            // outside 0..Width and 0..Height keeps the drawing at 1:1.
            im.Arrange(new Rect(new Size(BitmapSize.Width, BitmapSize.Height)));
            // Rasterises at 96 DPI, so each drawing unit becomes one pixel of the 800x480 or
            // 480x800 result.
            bitmap.Render(im);
            // Freezing fixes the pixels before they are handed to the encoder.
            bitmap.Freeze();
            // BMP stores the pixels uncompressed; the single frame is the whole render.
            BmpBitmapEncoder bce = new BmpBitmapEncoder();
            bce.Frames.Add(BitmapFrame.Create(bitmap));
            MemoryStream ms = new MemoryStream();
            bce.Save(ms);
            // The frames are released once the data is saved; the encoder is not used again.
            bce.Frames.Clear();
            // Rewound so the caller can read the BMP from its first byte without seeking.
            ms.Position = 0;
            return ms;
        }

        #endregion

        #region Others
        /// <summary>
        /// Returns the ink box of formatted text relative to its layout origin. X and Y are the
        /// offsets of the first inked column and row, and Width and Height are inclusive extents.
        /// Callers draw at (target - X, target - Y) to land ink exactly on a target. Example:
        /// Baseline 18, CapsHeight*emSize 14, OverhangLeading 1, Height 30, OverhangAfter -7, Width
        /// 100 and OverhangTrailing 2 give Rect(1, 4, 98, 20).
        /// </summary>
        public Rect MeasureStringRect(FormattedText Text, Typeface fontFace, double emSize)
        {
            // Top of the ink is taken as the top of capital letters on the first line: baseline
            // minus cap height in units, clamped at 0. Baseline 18 and 14-unit caps give 4.
            double vPos = (Text.Baseline - fontFace.CapsHeight * emSize) < 0 ? 0 : (Text.Baseline - fontFace.CapsHeight * emSize);
            // A positive leading overhang means the ink starts right of the origin, so it becomes
            // the left offset. Zero or negative values leave the offset at 0.
            double newx = Text.OverhangLeading > 0 ? Math.Abs(Text.OverhangLeading) : 0;
            // A negative OverhangAfter means the ink stops above the layout box's bottom, so its
            // size is removed. Height 30 and OverhangAfter -7 give an ink bottom at 23.
            double newheight = (Text.Height - (Text.OverhangAfter < 0 ? Math.Abs(Text.OverhangAfter) : 0));
            // A positive trailing overhang means the ink ends before the layout width. Width 100
            // with 2 trailing gives a right edge at 98.
            double newwidth = (Text.Width - (Text.OverhangTrailing > 0 ? Text.OverhangTrailing : 0));
            // The +1 turns far-edge coordinates into inclusive pixel counts: 98 - 1 + 1 = 98 and
            // 23 - 4 + 1 = 20. Math.Max keeps widths and heights from going negative, which the
            // Rect constructor rejects.
            return new Rect(newx, vPos, Math.Max(newwidth - newx + 1, 0), Math.Max(newheight - vPos + 1, 0));
        }

        /// <summary>
        /// 在指定区域内画TV台标
        /// </summary>
        /// <param name="image">TV台标</param>
        /// <param name="boundRect">框界</param>
        /// <param name="dc">DrawingContext context for drawing</param>
        /// <returns>已绘制TV台标的区域</returns>
        public Rect DrawChannelLogo(BitmapSource image, Rect boundRect, DrawingContext dc)
        {
            // With no logo nothing is drawn.
            if (image == null)
            {
                // The Rect spans between the two points. From (29,0) it becomes (0, 0, 29, 36), so
                // callers see a right edge equal to the strip's left edge and a width equal to
                // that left edge.
                return new Rect(boundRect.TopLeft, new Point(0, ChannelInfoMaxHeight));
            }
            double zoomRatio = 0;
            // Compares aspect ratios. A logo relatively wider than the box is fitted to the box
            // width, otherwise to its height. In a 200x36 box (ratio about 5.56), a 400x40 logo
            // (ratio 10) gets zoom 0.5 and becomes 200x20, while a 100x20 logo (ratio 5) gets zoom
            // 1.8 and becomes 180x36.
            if ((double)image.PixelWidth / image.PixelHeight > boundRect.Width / boundRect.Height)
            {
                zoomRatio = (boundRect.Width / image.PixelWidth);
            }
            else
            {
                zoomRatio = boundRect.Height / image.PixelHeight;
            }
            // Caps enlargement at 2x. A 40x10 logo would get 3.6 from the height and is held to
            // 80x20.
            zoomRatio = Math.Min(2, zoomRatio);
            // The logo is left-aligned in the box and centred vertically. The 200x20 example is
            // drawn at y = (36 - 20) / 2 = 8.
            Rect RenderLogoRect = new Rect(
                boundRect.X,
                boundRect.Y + (boundRect.Height - image.PixelHeight * zoomRatio) / 2,
                image.PixelWidth * zoomRatio,
                image.PixelHeight * zoomRatio);
            dc.DrawImage(image, RenderLogoRect);
            // Callers use this rectangle's Right and Width to start and size the channel title
            // strip.
            return RenderLogoRect;
        }

        /// <summary>
        /// 在指定区域内画频道标题和发布时间
        /// </summary>
        /// <param name="chTitle">频道标题</param>
        /// <param name="pubDate">发布时间</param>
        /// <param name="boundRect">框界</param>
        /// <param name="dc">DrawingContex</param>
        public void DrawChannelTitlePubDate(string chTitle, string pubDate, Rect boundRect, DrawingContext dc)
        {
            // The channel title goes first, left-aligned in bold 15-unit gray Arial. It wraps to
            // the box width, is capped at 29 units of height, and its ink is centred vertically.
            if (chTitle != null && chTitle != string.Empty)
            {
                Typeface typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);
                double emSize = 15;
                FormattedText ft = new FormattedText(chTitle, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, emSize, System.Windows.Media.Brushes.Gray);
                ft.MaxTextWidth = boundRect.Width;
                // 36 - 7 leaves 29 units, so text taller than that is cut and cannot spill below
                // the header band.
                ft.MaxTextHeight = ChannelInfoMaxHeight - 7;
                Rect ftRect = MeasureStringRect(ft, typeface, emSize);
                // Centres the ink vertically. In a 36-tall box, ink height 12 at top offset 4
                // gives Y = (36 - 12) / 2 - 4 = 8.
                dc.DrawText(ft, new Point(boundRect.X - ftRect.X, boundRect.Y + (boundRect.Height - ftRect.Height) / 2 - ftRect.Y));
                // Narrows the box to what remains right of the title plus a 5-unit gap. For box
                // (29,0,714,36) and 150-unit ink it becomes (184, 0, 559, 36). Math.Abs keeps the
                // width non-negative, as Rect requires, when the title is nearly as wide as the
                // box.
                boundRect = new Rect(boundRect.X + ftRect.Width + 5, boundRect.Y, Math.Abs(boundRect.Width - ftRect.Width - 5), boundRect.Height);
            }

            // The publish date is placed in whatever width is left, in regular 15-unit gray Arial.
            if (pubDate != null && pubDate != string.Empty)
            {
                Typeface typeface = new Typeface("Arial");
                double emSize = 15;
                FormattedText ft = new FormattedText(pubDate, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, emSize, System.Windows.Media.Brushes.Gray);
                ft.MaxTextHeight = ChannelInfoMaxHeight - 7;
                // The date has no MaxTextWidth, so it stays on one line and its full ink width is
                // compared with the space left.
                Rect ftRect = MeasureStringRect(ft, typeface, emSize);
                // When the remaining width is not larger than the date's ink width, the date is
                // dropped rather than overlapping the title.
                if (boundRect.Width <= ftRect.Width)
                {
                    return;
                }
                // Right-aligned: the date's ink width is subtracted from the box's right edge,
                // with its ink centred vertically like the title.
                dc.DrawText(ft, new Point(boundRect.Right - ftRect.Width, boundRect.Y + (boundRect.Height - ftRect.Height) / 2 - ftRect.Y));
            }
        }

        /// <summary>
        /// 绘制TV台标
        /// </summary>
        /// <param name="image">TV台标</param>
        /// <param name="p">坐标</param>
        /// <param name="dc">DrawingContext context for drawing</param>
        /// <returns>已绘制TV台标的区域</returns>
        public Rect DrawChannelLogo(BitmapSource image, Point p, DrawingContext dc)
        {
            // Point-based variant that scales the logo to the header height only, with no width
            // limit. A null logo returns a rectangle spanning from p to (0, 36).
            if (image == null)
            {
                return new Rect(p, new Point(0, ChannelInfoMaxHeight));
            }
            // Zoom fits the logo to 36 units of height. A 120x60 logo gets 0.6 and becomes 72x36.
            double zoomRatio = ChannelInfoMaxHeight / image.PixelHeight;
            // The 2x cap keeps small logos from growing too far. A 50x12 logo would get 3 and is
            // drawn at 100x24.
            zoomRatio = Math.Min(zoomRatio, 2);
            Size LogoSize = new Size(image.PixelWidth * zoomRatio, image.PixelHeight * zoomRatio);
            // The logo is left-aligned at p.X and centred in the 36-unit band below p.Y. The
            // 100x24 example is drawn 6 units below p.Y.
            Rect RenderLogoRect = new Rect(
                p.X,
                p.Y + (ChannelInfoMaxHeight - LogoSize.Height) / 2,
                LogoSize.Width,
                LogoSize.Height);
            dc.DrawImage(image, RenderLogoRect);
            return RenderLogoRect;
        }

        /// <summary>
        /// 绘制发布时间
        /// </summary>
        /// <param name="pubDate">发布时间</param>
        /// <param name="p">坐标</param>
        /// <param name="dc">DrawingContext</param>
        /// <returns>已绘制发布时间的区域</returns>
        public Rect DrawPublishDate(string pubDate, Point p, DrawingContext dc)
        {
            // p marks the right edge of the date. Nothing is drawn for null or empty text, and a
            // zero-width, band-high rectangle at p is returned.
            if (pubDate == null || pubDate == string.Empty)
            {
                return new Rect(p.X, p.Y, 0, ChannelInfoMaxHeight);
            }
            Typeface typeface = new Typeface("Arial");
            double emSize = 15;
            FormattedText ft = new FormattedText(pubDate, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, emSize, System.Windows.Media.Brushes.Gray);
            // The 29-unit cap keeps the date within the header band.
            ft.MaxTextHeight = ChannelInfoMaxHeight - 7;
            Rect ftRect = MeasureStringRect(ft, typeface, emSize);
            // The returned rectangle spans the date's ink width to the left of p.X and the full
            // band height. A 90-unit date at p = (772, 0) gives (682, 0, 90, 36).
            Rect drawnRect = new Rect(p.X - ftRect.Width, p.Y, ftRect.Width, ChannelInfoMaxHeight);
            // Removes the ink offsets so the ink's right edge lands on p.X and its middle on the
            // band's middle.
            dc.DrawText(ft, new Point(p.X - ftRect.Width - ftRect.X, p.Y + (ChannelInfoMaxHeight - ftRect.Height) / 2 - ftRect.Y));
            return drawnRect;
        }

        /// <summary>
        /// 绘制频道标题
        /// </summary>
        /// <param name="chTitle">频道标题</param>
        /// <param name="boundRect">框界</param>
        /// <param name="dc">DrawingContext</param>
        public void DrawChannelTitle(string chTitle, Rect boundRect, DrawingContext dc)
        {
            // Draws only the channel title, with the same font, width wrap, height cap and
            // vertical centring as the first half of DrawChannelTitlePubDate. Null or empty text
            // draws nothing.
            if (chTitle == null || chTitle == string.Empty)
            {
                return;
            }
            Typeface typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);
            double emSize = 15;
            FormattedText ft = new FormattedText(chTitle, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, emSize, System.Windows.Media.Brushes.Gray);
            // Wraps to the box width, so a long title breaks into lines that the 29-unit height
            // cap then cuts.
            ft.MaxTextWidth = boundRect.Width;
            ft.MaxTextHeight = ChannelInfoMaxHeight - 7;
            Rect ftRect = MeasureStringRect(ft, typeface, emSize);
            // The ink is left-aligned at the box's X and centred vertically in the box.
            dc.DrawText(ft, new Point(boundRect.X - ftRect.X, boundRect.Y + (boundRect.Height - ftRect.Height) / 2 - ftRect.Y));
        }

        /// <summary>
        /// 在指定区域内绘制图片
        /// </summary>
        /// <param name="image">图片</param>
        /// <param name="boundRect">图片可渲染区域</param>
        /// <param name="blankRect">允许搜索的图片空白矩形</param>
        /// <param name="dc">drawingContext for drawing</param>
        public void DrawIllustrationEx(BitmapSource image, Rect boundRect, Rect blankRect, DrawingContext dc)
        {
            // Both rectangles are shrunk by the glow size (10) on every side, so the glow stays
            // inside them. blankRect must be at least 20 units in each dimension, because the Rect
            // constructor rejects negative sizes.
            Rect refineBlankRect = new Rect(blankRect.X + this.illustrationEffect.GlowSize, blankRect.Y + this.illustrationEffect.GlowSize, blankRect.Width - illustrationEffect.GlowSize * 2, blankRect.Height - illustrationEffect.GlowSize * 2);
            // For a landscape header case, bound (0,37,800,444) becomes (10,47,780,424).
            Rect refineBoundRect = new Rect(boundRect.X + this.illustrationEffect.GlowSize, boundRect.Y + this.illustrationEffect.GlowSize, boundRect.Width - illustrationEffect.GlowSize * 2, boundRect.Height - illustrationEffect.GlowSize * 2);
            double zoomRatio = 0;
            // Fits the image to the whole refined bound, not to the free area. A 1024x768 image in
            // 780x424 (ratio 1.84 > 1.33) is fitted by height: zoom 424/768, about 0.552, giving
            // about 565x424.
            if (refineBoundRect.Width / refineBoundRect.Height > (double)image.PixelWidth / image.PixelHeight)
            {
                zoomRatio = refineBoundRect.Height / image.PixelHeight;
            }
            else
            {
                zoomRatio = refineBoundRect.Width / image.PixelWidth;
            }
            // Caps enlargement at 2x, so small images stay sharp instead of filling the area.
            zoomRatio = Math.Min(2, zoomRatio);
            // The glow applies to the image drawn until the matching Pop.
            dc.PushEffect(illustrationEffect, null);
            // If the scaled height fits in the free area above the text, the image is centred
            // there both ways. A 640x480 portrait-case image scaled to 460x345 in a free area 486
            // tall is drawn at y = 47 + (486 - 345) / 2 = 117.5.
            if (image.PixelHeight * zoomRatio < refineBlankRect.Height)
            {
                dc.DrawImage(image, new Rect(refineBlankRect.X + (refineBlankRect.Width - image.PixelWidth * zoomRatio) / 2, refineBlankRect.Y + (refineBlankRect.Height - image.PixelHeight * zoomRatio) / 2, image.PixelWidth * zoomRatio, image.PixelHeight * zoomRatio));
            }
            else
            {
                // Otherwise the image is centred horizontally and top-aligned in the free area, so
                // its lower part runs under the mask and text. In the 565x424 example with a free
                // area 287 tall it starts at y=47 and x ≈ 117.3.
                dc.DrawImage(image, new Rect(refineBlankRect.X + (refineBlankRect.Width - image.PixelWidth * zoomRatio) / 2, refineBlankRect.Y, image.PixelWidth * zoomRatio, image.PixelHeight * zoomRatio));
            }
            // Removes the glow so later drawing is not affected.
            dc.Pop();

        }

        /// <summary>
        /// 在指定区域内绘制图片
        /// </summary>
        /// <param name="image">图片</param>
        /// <param name="boundRect">图片可渲染区域</param>
        /// <param name="dc">drawingContext for drawing</param>
        public void DrawIllustration(BitmapSource image, Rect boundRect, DrawingContext dc)
        {
            // The box is shrunk by 10 on each side for the glow. The L2H box (19,54)-(384,458),
            // 365x404, becomes (29,64,345,384).
            Rect refineBoundRect = new Rect(boundRect.X + this.illustrationEffect.GlowSize, boundRect.Y + this.illustrationEffect.GlowSize, boundRect.Width - illustrationEffect.GlowSize * 2, boundRect.Height - illustrationEffect.GlowSize * 2);
            double zoomRatio = 0;
            // Fits the whole image inside the box. A 640x480 image (ratio 1.33) in 345x384 (ratio
            // 0.90) is width-limited: zoom 345/640, about 0.539, giving about 345x259.
            if ((double)image.PixelWidth / image.PixelHeight > refineBoundRect.Width / refineBoundRect.Height)
            {
                zoomRatio = refineBoundRect.Width / image.PixelWidth;
            }
            else
            {
                zoomRatio = refineBoundRect.Height / image.PixelHeight;
            }
            // Enlargement is capped at 2x. In the L3H box (refined 180x180), a 150x100 image gets
            // 1.2 and becomes 180x120, but a 60x60 image only reaches 120x120.
            zoomRatio = Math.Min(2, zoomRatio);
            dc.PushEffect(illustrationEffect, null);
            // Centred both ways in the refined box. The 345x259 example is drawn at y = 64 + (384
            // - 259) / 2 ≈ 126.5.
            dc.DrawImage(image, new Rect(refineBoundRect.X + (refineBoundRect.Width - image.PixelWidth * zoomRatio) / 2, refineBoundRect.Y + (refineBoundRect.Height - image.PixelHeight * zoomRatio) / 2, image.PixelWidth * zoomRatio, image.PixelHeight * zoomRatio));
            dc.Pop();
        }

        /// <summary>
        /// 在指定区域内绘制题目
        /// </summary>
        /// <param name="title">题目</param>
        /// <param name="fontFace">字体样式</param>
        /// <param name="emSize">字体大小</param>
        /// <param name="lineHeight">行距</param>
        /// <param name="maxLineCount">最大行数</param>
        /// <param name="textBrush">绘制画笔</param>
        /// <param name="availRect">可绘制区域</param>
        /// <param name="dc">dc for drawing</param>
        public void DrawTitle(string title, Typeface fontFace, double emSize, double lineHeight, int maxLineCount, System.Windows.Media.Brush textBrush, Rect availRect, DrawingContext dc)
        {
            // Null or empty titles draw nothing.
            if (title != null && title != string.Empty)
            {
                FormattedText TextEffect = new FormattedText(title,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    fontFace,
                    emSize,
                    textBrush);
                TextEffect.LineHeight = lineHeight;
                TextEffect.TextAlignment = TextAlignment.Left;
                TextEffect.MaxTextWidth = availRect.Width;
                // Setting the cap to (n + 1) * lineHeight - 1 lets exactly n full lines fit. Two
                // 60-unit lines give 179: 120 fits, and a third line would end at 180.
                TextEffect.MaxTextHeight = (maxLineCount + 1) * lineHeight - 1;
                // The box is measured after the cap, so its height covers only the lines that
                // remain.
                Rect rect = MeasureStringRect(TextEffect, fontFace, emSize);
                // Left-aligned, with the ink centred vertically in availRect. A one-line title of
                // ink height 30 at offset 10 in (29,68)-(771,167), 99 tall, is drawn at Y = 68 +
                // 34.5 - 10 = 92.5.
                dc.DrawText(TextEffect, new Point(availRect.X - rect.X, availRect.Y + (availRect.Height - rect.Height) / 2 - rect.Y));
            }
        }

        /// <summary>
        /// 在指定区域内绘制描述
        /// </summary>
        /// <param name="desc">描述</param>
        /// <param name="fontFace">字体样式</param>
        /// <param name="emSize">字体大小</param>
        /// <param name="lineHeight">行距</param>
        /// <param name="maxLineCount">最大行数</param>
        /// <param name="textBrush">绘制画笔</param>
        /// <param name="availRect">可绘制区域</param>
        /// <param name="dc">dc for drawing</param>
        public void DrawDescription(string desc, Typeface fontFace, double emSize, double lineHeight, int maxLineCount, System.Windows.Media.Brush textBrush, Rect availRect, DrawingContext dc)
        {
            // Null or empty descriptions draw nothing.
            if (desc != null && desc != string.Empty)
            {
                FormattedText TextEffect = new FormattedText(desc,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    fontFace,
                    emSize,
                    textBrush);
                TextEffect.LineHeight = lineHeight;
                TextEffect.TextAlignment = TextAlignment.Left;
                TextEffect.MaxTextWidth = availRect.Width;
                // The same line cap as DrawTitle. Three 30-unit lines give 119, so a fourth line,
                // ending at 120, is cut.
                TextEffect.MaxTextHeight = (maxLineCount + 1) * lineHeight - 1;
                Rect rect = MeasureStringRect(TextEffect, fontFace, emSize);
                // Unlike the title, the description is top-aligned: its ink starts exactly at
                // availRect's top-left, whatever its height.
                dc.DrawText(TextEffect, new Point(availRect.X - rect.X, availRect.Y - rect.Y));
            }
        }

        /// <summary>
        /// 绘制分页
        /// </summary>
        /// <param name="pages">分页</param>
        /// <param name="p">坐标</param>
        /// <param name="dc">dc for drawing pages</param>
        public Rect DrawPages(string pages, Point p, DrawingContext dc)
        {
            // Nothing is drawn for null or empty text, and a zero-size rectangle at p is returned.
            if (pages == null || pages == string.Empty)
            {
                return new Rect(p.X, p.Y, 0, 0);
            }
            Typeface typeface = new Typeface("Arial");
            double emSize = 16;
            FormattedText ft = new FormattedText(pages, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, emSize, System.Windows.Media.Brushes.White);
            // A 31-unit cap keeps the 16-unit page text to a single line.
            ft.MaxTextHeight = 31;
            Rect ftRect = MeasureStringRect(ft, typeface, emSize);
            // p is the bottom-right corner of the ink. Ink 40x14 at p (771,474) gives the
            // rectangle (731, 460, 40, 14).
            Rect TextRect = new Rect(p.X - ftRect.Width, p.Y - ftRect.Height, ftRect.Width, ftRect.Height);
            // Removing the ink offsets puts the ink exactly inside TextRect. In the example the
            // text is drawn at (731 - X, 460 - Y).
            dc.DrawText(ft, new Point(TextRect.X - ftRect.X, TextRect.Y - ftRect.Y));
            // Returns where the ink landed.
            return TextRect;
        }
        #endregion
    }
}
