using System.Windows.Forms;
using System.Net.Sockets;
using DigitalFrame.StructureDefine;
using DigitalFrame.MessageDefine;

namespace DigitalFrameServer
{
    /// <summary>
    /// 设备集合类。一个类对象表示一个在线设备。
    /// </summary>
    class DigitalFrameCollection
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DigitalFrameCollection()
        {
        }

    }


}
