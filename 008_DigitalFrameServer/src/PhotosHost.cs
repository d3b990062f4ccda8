using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using DORMETRO.DigitalFrame.Photos;

namespace DigitalFrameServer
{
    /// <summary>
    /// The server's end of the photo programs' SDK (018 OpenAPI): one RemoteObject at
    /// RemotingHandlerEndPoint on an HTTP channel of this machine, on a free port. A program asks
    /// for the port with "DormetroGetPortNumber" and connects to http://Localhost:port/.
    /// </summary>
    public static class PhotosHost
    {
        private static int s_port = -1;

        /// <summary>
        /// What the photo programs write: their window, name, and the picture they show.
        /// </summary>
        internal static RemoteObject Photos;

        /// <summary>
        /// Hosts the object once per process and returns its port.
        /// </summary>
        public static int Start()
        {
            lock (typeof(PhotosHost))
            {
                if (Photos == null)
                {
                    IDictionary properties = new Hashtable();
                    properties["name"] = "DormetroPhotos";
                    properties["port"] = 0;
                    properties["bindTo"] = "127.0.0.1";
                    HttpServerChannel channel = new HttpServerChannel(properties, null);
                    ChannelServices.RegisterChannel(channel, false);
                    Photos = new RemoteObject();
                    RemotingServices.Marshal(Photos, "RemotingHandlerEndPoint");
                    s_port = new Uri(((ChannelDataStore)channel.ChannelData).ChannelUris[0]).Port;
                }
                return s_port;
            }
        }
    }
}
