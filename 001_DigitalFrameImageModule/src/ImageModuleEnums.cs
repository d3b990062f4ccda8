namespace DigitalFrame.ImageModule
{
    /// <summary>
    /// Picture transitions that Next picks its effect from.
    /// </summary>
    public enum TransitionEffect
    {
        NONE,
        BARN,
        CHESSBOARD,
        CUBE,
        CUBETILES,
        EXTENSION,
        FADEIN,
        FLIP,
        FLIPTILES,
        FLUSH_HORIZONTALLY,
        FLUSH_RADALLY,
        MOVEIN,
        RADIATION,
        ROCHADE,
        SHUTTERS,
        ZOOMOUT
    }

    /// <summary>
    /// Text overlay effects: SCROLL uses ScrollText, FADEIN FadeText, MARQUEE MarqueeText.
    /// </summary>
    public enum TextTransitionEffect
    {
        NONE,
        SCROLL,
        FADEIN,
        MARQUEE
    }

    /// <summary>
    /// Layouts built by _LoadLayout. Bottom and Left are the photo-info layouts, for which no
    /// layout builder exists.
    /// </summary>
    public enum LayoutStyle
    {
        None,
        Normal,
        Subtitle,
        Browser,
        RSSSingleBrowser,
        Mode2,
        Mode3,
        Mode4,
        Bottom,
        Left
    }

    /// <summary>
    /// Where the title and description container sits: PARALLEL beside the picture, VERTICAL
    /// below it.
    /// </summary>
    public enum DisplayLayout
    {
        PARALLEL,
        VERTICAL
    }

    public enum MenuType
    {
        None,
        Main,
        SubMenu,
        BrowserMenu
    }
}
