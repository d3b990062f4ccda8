/*
 * Abstract base for photo list sources. A subclass's Parse fills photos, photoCounts, responseCode
 * and responseMsg, and callers read them through the getters afterwards.
 */
using System;
using System.Collections.Generic;
using DORMETRO.UtilityLibrary.InstantPictureWeb;

namespace DORMETRO.UtilityLibrary
{
    public abstract class ListParser
    {
        public abstract void Parse();

        protected List<PhotoInfo> photos = new List<PhotoInfo>();
        protected int photoCounts;
        /// <summary>
        /// Stays -1 until a Parse sets a code, so callers can tell an unparsed list from a parsed
        /// one.
        /// </summary>
        protected int responseCode = -1;
        protected string responseMsg = String.Empty;

        public int ResponseCode
        {
            get
            {
                return responseCode;
            }
        }

        public string ResponseMsg
        {
            get
            {
                return responseMsg;
            }
        }

        public List<PhotoInfo> Photos
        {
            get
            {
                // Returns the live list. Parse assigns a new list, so a reference taken before
                // Parse keeps the old results.
                return photos;
            }
        }

        public int PhotoCounts
        {
            get
            {
                return photoCounts;
            }
        }
    }
}
