/*
 * Names four positions, with implicit values 0 through 3 in declaration order.
 */
namespace EvtaTix
{
    public enum TreeviewPosition
    {
        LiveChannelGroup,
        MyGalleryChannels,
        MyGalleryChannelAlbums,
        DeviceProvence
    }
}
