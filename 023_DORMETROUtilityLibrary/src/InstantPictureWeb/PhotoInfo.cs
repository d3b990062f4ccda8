/*
 * Holds one photo's id, title, view count, and its image and thumbnail URIs, which the getters
 * rebuild on every read from the stored raw URIs. When AuthenticateRequired is true, which is the
 * default, the current SessionInfo session id is appended to the returned URIs.
 */
using System;

namespace DORMETRO.UtilityLibrary.InstantPictureWeb
{
    public class PhotoInfo
    {
        public int viewCount;

        public Uri ThumbnailUri
        {
            get
            {
                if (AuthenticateRequired)
                {
                    // A raw thumbnail ending in "p/" with session id "s1" is returned ending in
                    // "p/s1/".
                    return new Uri(rawThumbnailUri.ToString() + SessionInfo.CurrentSession.SessionID + "/");
                }
                else
                {
                    return rawThumbnailUri;
                }
            }
            set
            {
                rawThumbnailUri = value;
            }
        }


        public Uri ImageUri
        {
            get
            {
                // An empty session id falls back to the plain form, which still gets a trailing
                // slash appended.
                if (AuthenticateRequired && SessionInfo.CurrentSession.SessionID != "")
                {
                    return new Uri(rawImageUri.ToString() + "/" + SessionInfo.CurrentSession.SessionID + "/");
                }
                else
                {
                    // Reading ImageUri before it was set throws NullReferenceException, since the
                    // raw URI is null.
                    return new Uri(rawImageUri.ToString() + "/");
                }
            }
            set
            {
                rawImageUri = value;
            }
        }

        public bool AuthenticateRequired
        {
            get
            {
                return authenticateRequired;
            }
            set
            {
                authenticateRequired = value;
            }
        }

        private Uri rawThumbnailUri;
        private Uri rawImageUri;
        private bool authenticateRequired = true;

        public String title = String.Empty;
        public String id = String.Empty;

    }
}
