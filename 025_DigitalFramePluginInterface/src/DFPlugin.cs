using DigitalFrame.StructureDefine;

namespace DigitalFrame.PluginInterface
{
    /// <summary>
    /// A photo channel plug-in (class PlugIn in 012, 014, 015, 017, 019 and 020). The members are
    /// those all six have in common; the control center (007) calls them, and the loader
    /// (DFPluginModule) sets Host and customer.
    /// </summary>
    public interface DFPlugin
    {
        /// <summary>
        /// The DFPlugin the plug-in names when it reports an error to the host (the loader sets
        /// the plug-in itself).
        /// </summary>
        DFPlugin customer { get; set; }
        string DllName { get; }
        DFPluginHost Host { get; set; }
        string PluginGUID { get; }
        string Description { get; }

        /// <summary>
        /// Opens the plug-in's window: a null channel creates a new one, any other modifies it.
        /// The result goes back through Host.SetChannelData.
        /// </summary>
        void Show(ChannelInfo ch, string language, double startX, double startY);
        AlbumInfoCollection RetrieveAlbumList(ChannelInfo ch);
        PhotoInfoCollection RetrievePhotoList(ChannelInfo ch, AlbumInfo album);
        PhotoInfo RetrievePhoto(ChannelInfo ch, PhotoInfo photo);
        byte[] ProcessPhoto(ChannelInfo ch, int angle, int width, int height, PhotoInfo photo);
        int getModeNumber();
        int ChangeModeNumber();
        void SetChannelData(ChannelInfo ch);
        void SetModeNumber(int modenumber);
        string GetPluginName(string language);
        string GetPluginDescription(string language);
    }

    /// <summary>
    /// The host a plug-in reports to (implemented by DFPluginModule).
    /// </summary>
    public interface DFPluginHost
    {
        /// <summary>
        /// A channel created or modified in the plug-in's window.
        /// </summary>
        void SetChannelData(DFPlugin plugin, ChannelInfo ch);
        void ReplyChannelError(DFPlugin plugin, int errorcode);
    }
}
