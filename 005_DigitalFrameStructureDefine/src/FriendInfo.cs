/*
 * Holds a friend's nickname and a description text as plain properties that start as empty
 * strings, with no other behavior.
 */
namespace DigitalFrame.StructureDefine
{
    public class FriendInfo
    {
        private string nickname = string.Empty;
        public string Nickname
        {
            get { return nickname; }
            set { nickname = value; }
        }

        public FriendInfo()
        {

        }
        private string descrition = string.Empty;
        public string Descrition
        {
            get { return descrition; }
            set { descrition = value; }
        }
    }
}
