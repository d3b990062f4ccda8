using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using DigitalFrame;
using DigitalFrame.HostPluginModule;
using DigitalFrame.SettingManager;
using DigitalFrame.StructureDefine;

namespace ControlCenter.Tests
{
    /// <summary>
    /// DFControlCenter as far as it runs under Mono. Its constructor creates 008's server (a class
    /// with a WPF field) and subscribes to ImageModule's event, and SendMsg names ImageModule, so
    /// Mono compiles neither. The form is therefore made without its constructor: its field
    /// initializers are run by type, and the constructor's other steps are done as it does them
    /// (the JPEG encoder, settings from a data file in a temp folder, the plug-in sets, the plug-in callbacks on
    /// DFPluginModule.Instance), and the hub's delegates are set as GetServerHandle sets them.
    /// ParentHandle is a number whose posted messages the user32 stand-in records.
    /// </summary>
    sealed class Hub : IDisposable
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly;
        static int s_window = 0x6100;

        public readonly DFControlCenter CC;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "cc-" + Guid.NewGuid().ToString("N"));
        public readonly IntPtr Window = new IntPtr(Interlocked.Increment(ref s_window));
        /// <summary>What the control center sent the hub through SendMsgExToDFTM: cmd, target, from, to, p1, p2.</summary>
        public readonly List<object[]> Sent = new List<object[]>();
        /// <summary>What it sent through SendMsgToDFTM: cmd, target.</summary>
        public readonly List<object[]> Told = new List<object[]>();
        readonly Delegate setData, replyError;

        public Hub()
        {
            Directory.CreateDirectory(Dir);
            CC = (DFControlCenter)FormatterServices.GetUninitializedObject(typeof(DFControlCenter));
            GC.SuppressFinalize(CC);
            foreach (FieldInfo f in typeof(DFControlCenter).GetFields(Fields))
            {
                // ds, 008's server, stays null: its type cannot load here.
                if (f.Name != "ds" && f.GetValue(CC) == null && !f.FieldType.IsAbstract && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(CC, Activator.CreateInstance(f.FieldType));
            }
            foreach (System.Drawing.Imaging.ImageCodecInfo codec in System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders())
                if (codec.MimeType == "image/jpeg")
                    Set("m_imagecodec", codec);
            Get<System.Drawing.Imaging.EncoderParameters>("m_imagequality").Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 95L);
            Set("pic_count", -1);
            Set("now_pic_count", -1);
            Set("buffer_size", 10);
            Set("SendPhotoComplete", true);
            Set("_SpecifyAlbumId", string.Empty);
            Set("_SpecifyPhotoId", string.Empty);

            DFSettingManager dfsm = new DFSettingManager(Path.Combine(Dir, "data"));
            GeneralSetting general = new GeneralSetting();
            dfsm.GetGeneralSetting(ref general);
            general.DownloadPath = Path.Combine(Dir, "download") + Path.DirectorySeparatorChar;
            dfsm.SetGeneralSetting(general);
            Set("DFSM", dfsm);
            Set("general", general);
            Set("ParentHandle", Window);
            Set("Plugins", DFPluginModule.Instance.GetAllPlugIn());
            Set("DownloadPluginsFirst", new DFPluginModule().GetAllPlugIn());
            Set("DownloadPluginsSecond", new DFPluginModule().GetAllPlugIn());
            Set("GetAlbumListPlugin", new DFPluginModule().GetAllPlugIn());
            setData = Delegate.CreateDelegate(typeof(DFPluginModule.PluginSetData), CC, "PluginSetData");
            replyError = Delegate.CreateDelegate(typeof(DFPluginModule.PluginReplyError), CC, "PluginReplyError");
            DFPluginModule.Instance.SetChannelInfo += (DFPluginModule.PluginSetData)setData;
            DFPluginModule.Instance.ReplyCHError += (DFPluginModule.PluginReplyError)replyError;

            CC.SendMsgToDFTM = (cmd, target) =>
            {
                lock (Told) Told.Add(new object[] { cmd, target });
                return 0;
            };
            CC.SendMsgExToDFTM = (cmd, target, from, to, p1, p2) =>
            {
                lock (Sent) Sent.Add(new object[] { cmd, target, from, to, p1, p2 });
                return 0;
            };
        }

        public T Get<T>(string name)
        {
            return (T)typeof(DFControlCenter).GetField(name, Fields).GetValue(CC);
        }

        public void Set(string name, object value)
        {
            typeof(DFControlCenter).GetField(name, Fields).SetValue(CC, value);
        }

        public void Call(string method)
        {
            typeof(DFControlCenter).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(CC, null);
        }

        /// <summary>Runs a private worker of the form on a thread named, as the form names them, with a new GUID, and waits for it.</summary>
        public void RunThread(string method, object arg)
        {
            MethodInfo m = typeof(DFControlCenter).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic);
            Exception error = null;
            Thread t = new Thread(() =>
            {
                try { m.Invoke(CC, new object[] { arg }); }
                catch (TargetInvocationException e) { error = e.InnerException; }
            });
            t.Name = Guid.NewGuid().ToString();
            t.IsBackground = true;
            t.Start();
            if (!t.Join(30000))
                throw new TimeoutException(method + " did not finish");
            if (error != null)
                throw new Exception(method + " failed", error);
        }

        public List<object[]> SentWith(int cmd)
        {
            lock (Sent) return Sent.FindAll(s => s[0] is int && (int)s[0] == cmd);
        }

        public void Dispose()
        {
            DFPluginModule.Instance.SetChannelInfo -= (DFPluginModule.PluginSetData)setData;
            DFPluginModule.Instance.ReplyCHError -= (DFPluginModule.PluginReplyError)replyError;
            Directory.Delete(Dir, true);
        }
    }
}
