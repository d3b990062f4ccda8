namespace DigitalFrameServer
{
    /// <summary>
    /// Values follow the standard errno numbering.
    /// </summary>
    public class DeleteChannelErrorCode
    {
        public const int ENOENT = 2; /* No such file or directory */
        public const int EROFS = 30; /* Read-only file system */
        public const int ENOSPC = 28; /* No space left on device */
        public const int EINTR = 4; /* Interrupted system call */
        public DeleteChannelErrorCode()
        {

        }
    }
}
