// Stand-in for the Provence photo frames on the network: in-memory frames that the DeviceInfo stand-in finds, records calls to and raises events from.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace Provences
{
    /// <summary>One call that reached a frame: the SDK method's name and its arguments.</summary>
    public class StandInCall
    {
        public string Name;
        public object[] Args;
    }

    public class StandInFrame
    {
        /// <summary>
        /// The frames on the network. PROVENCE_FRAMES (pair statuses, comma separated, e.g. "MATCH,PAIRING")
        /// sets them up at start; tests add and remove their own.
        /// </summary>
        public static readonly List<StandInFrame> All = new List<StandInFrame>();

        public System.Guid Id = System.Guid.NewGuid();
        public string Type = "Provence";
        public string Name = string.Empty;
        public string Firmware = "02000489";
        public Pair_Status PairStatus = Pair_Status.MATCH;
        /// <summary>An offline frame is not found and answers every call with PLERROR_TIMEOUT.</summary>
        public bool Online = true;
        /// <summary>The local address through which the frame is found: the host's first one, which Provences scans first.</summary>
        public IPAddress Adapter;
        public IPAddress Address = IPAddress.Loopback;
        public int Angle = 0;
        public string GalleryLocation = string.Empty;
        public byte[] Settings = new byte[10];
        public int DateTimeSetting = 0;
        /// <summary>The code the frame answers per SDK method name; a method not listed succeeds.</summary>
        public Dictionary<string, Error> Answers = new Dictionary<string, Error>();
        public readonly SemaphoreSlim Lock = new SemaphoreSlim(1, 1);

        private readonly List<StandInCall> m_calls = new List<StandInCall>();
        /// <summary>The host's record of this frame that connected last, and the one found last.</summary>
        internal DeviceInfo Session;
        internal DeviceInfo Found;

        static StandInFrame()
        {
            string frames = Environment.GetEnvironmentVariable("PROVENCE_FRAMES");
            if (!string.IsNullOrEmpty(frames))
            {
                foreach (string status in frames.Split(','))
                    Add((Pair_Status)Enum.Parse(typeof(Pair_Status), status.Trim(), true));
            }
        }

        public StandInFrame()
        {
            try
            {
                Adapter = Dns.GetHostEntry(Dns.GetHostName()).AddressList[0];
            }
            catch (Exception)
            {
                Adapter = IPAddress.Loopback;
            }
        }

        public static StandInFrame Add(Pair_Status status)
        {
            StandInFrame frame = new StandInFrame();
            frame.PairStatus = status;
            lock (All)
            {
                All.Add(frame);
            }
            return frame;
        }

        /// <summary>The calls made so far, oldest first; with a name, only that method's.</summary>
        public List<StandInCall> Calls(string name = null)
        {
            lock (m_calls)
            {
                return m_calls.FindAll(c => name == null || c.Name == name);
            }
        }

        internal Error Call(string name, params object[] args)
        {
            lock (m_calls)
            {
                m_calls.Add(new StandInCall { Name = name, Args = args });
            }
            if (!Online)
                return Error.PLERROR_TIMEOUT;
            Error answer;
            lock (Answers)
            {
                if (Answers.TryGetValue(name, out answer))
                    return answer;
            }
            return Error.PLERROR_SUCCESS;
        }

        /// <summary>
        /// The frame sends an event (key, rotate, card change, disconnect, request) to the host it is
        /// connected to, else to the host that found it last.
        /// </summary>
        public void Raise(ProvenceEvent e, object data, object data2)
        {
            DeviceInfo device = Session ?? Found;
            if (device != null && device.Handler != null)
                device.Handler(device, e, data, data2);
        }
    }
}
