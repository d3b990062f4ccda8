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
    /// Layouts built by _LoadLayout. Left (photo information beside the picture) has no layout
    /// builder, so it shows no picture.
    /// </summary>
    public enum LayoutStyle
    {
        Normal,
        Subtitle,
        Browser,
        RSSSingleBrowser,
        Mode2,
        Mode3,
        Mode4,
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
