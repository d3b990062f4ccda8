/*
 * Consecutive message codes, starting at 33069 and each one above the last, that the control
 * center passes when it asks for photo lists, web images and channel changes.
 */
namespace DigitalFrame
{
    public class CCMessageDefine
    {
        const int MSG_APP = 0x8000;
        public const int MSG_GET_PHOTO_LIST = 33068 + 1;
        public const int MSG_GET_WEB_IMAGE = MSG_GET_PHOTO_LIST  + 1;
        public const int MSG_IMAGE_READY = MSG_GET_WEB_IMAGE + 1;
        public const int MSG_ERROR = MSG_IMAGE_READY + 1;
        public const int MSG_TEST = MSG_ERROR + 1;

        public const int MSG_CHANGE_NEXT_CHANNEL = MSG_TEST + 1;
        public const int MSG_CHANGE_SPECIFY_CHANNEL = MSG_CHANGE_NEXT_CHANNEL + 1;
    }
}
