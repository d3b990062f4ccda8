namespace NewsRSSPlugin
{
    /// <summary>
    /// Page orientation of a rendered news page. PlugIn asks for LANDSCAPE and RSSLayout tests
    /// HORIZONTAL, so the two names are one value (800x480); PORRAIT is the 480x800 page.
    /// </summary>
    public enum RSS_MODE
    {
        HORIZONTAL = 0,
        LANDSCAPE = HORIZONTAL,
        PORRAIT = 1
    }

    /// <summary>
    /// Layout chosen by RSSLayout for one page: L1 to L3 place a picture, L4 and L5 are text
    /// only; H is the landscape page, V the portrait page.
    /// </summary>
    public enum RSS_INTERNAL_MODE
    {
        L1H, L2H, L3H, L4H, L5H,
        L1V, L2V, L3V, L4V, L5V
    }
}
