using System.Windows.Controls;

namespace EvtaTix
{
    /// <summary>The list of live channels (extended selection set in its page).</summary>
    public class MultiSelectListView : ListView
    {
    }

    /// <summary>The lists of My Gallery channels and albums.</summary>
    public class MultiSelectListView_Gallery : ListView
    {
    }

    /// <summary>The photos of a My Gallery album.</summary>
    public class MultiSelectListBox : ListBox
    {
    }

    /// <summary>A list column of a set width (icons, covers).</summary>
    public class FixedWidthColumn : GridViewColumn
    {
    }

    /// <summary>The player's logo, minimize, maximize and close boxes, side by side.</summary>
    public class BoxPanel : StackPanel
    {
        public BoxPanel()
        {
            Orientation = Orientation.Horizontal;
        }
    }
}
