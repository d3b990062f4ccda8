/*
 * Header record of fixed-width integer fields plus a command identifier array that the constructor
 * allocates at 16 bytes.
 */
using System;

namespace Provences
{
    public class ItemHead
    {
        /// <summary>
        /// The field widths add up to this: 1+2+1+2+2+2+4+16 = 30.
        /// </summary>
        public const int ITEM_HEAD_LEN = 30;
        public byte mode;
        public UInt16 type_setindex;
        public byte key_setvalue;
        public UInt16 pages;
        public UInt16 page_index;
        public UInt16 cur_index;
        public UInt32 datalen;
        public byte[] commandID;

        public ItemHead()
        {
            commandID = new byte[16];
        }

    }
}
