using System;
using System.Collections;
using System.IO;
using System.Reflection;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;

namespace DigitalFrame.HostPluginModule
{
    /// <summary>
    /// Loads the plug-ins from the Plugins folder beside this assembly and is their host: what a
    /// plug-in hands to its Host comes out of the SetChannelInfo and ReplyCHError events.
    /// Each instance loads its own plug-in objects, once; Instance is the one the control center
    /// listens to.
    /// </summary>
    public class DFPluginModule : DFPluginHost
    {
        public delegate void PluginSetData(DFPlugin pl, ChannelInfo ch);
        public delegate void PluginReplyError(DFPlugin pl, int error);

        public event PluginSetData SetChannelInfo;
        public event PluginReplyError ReplyCHError;

        private static DFPluginModule instance;
        private static readonly object instanceLock = new object();
        public static DFPluginModule Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new DFPluginModule();
                    }
                    return instance;
                }
            }
        }

        private Hashtable plugins;

        public DFPluginModule()
        {
        }

        /// <summary>
        /// PluginGUID to DFPlugin, for every plug-in in the Plugins folder. A file that is no
        /// plug-in, or whose plug-in cannot be created, is left out.
        /// </summary>
        public Hashtable GetAllPlugIn()
        {
            lock (this)
            {
                if (plugins == null)
                {
                    plugins = LoadPlugIns();
                }
                return plugins;
            }
        }

        public void SendChannelInfo(DFPlugin plugin, ChannelInfo channel)
        {
            plugin.SetChannelData(channel);
        }

        #region DFPluginHost
        public void SetChannelData(DFPlugin plugin, ChannelInfo ch)
        {
            PluginSetData handler = SetChannelInfo;
            if (handler != null)
            {
                handler(plugin, ch);
            }
        }

        public void ReplyChannelError(DFPlugin plugin, int errorcode)
        {
            PluginReplyError handler = ReplyCHError;
            if (handler != null)
            {
                handler(plugin, errorcode);
            }
        }
        #endregion

        private Hashtable LoadPlugIns()
        {
            Hashtable table = new Hashtable();
            // CodeBase is where the assembly was loaded from, also when it runs from a shadow copy.
            string self = new Uri(typeof(DFPluginModule).Assembly.CodeBase).LocalPath;
            string folder = Path.Combine(Path.GetDirectoryName(self), "Plugins");
            if (!Directory.Exists(folder))
            {
                return table;
            }

            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    Type type = FindPlugInType(Assembly.LoadFrom(file));
                    if (type == null)
                    {
                        continue;
                    }
                    DFPlugin plugin = (DFPlugin)Activator.CreateInstance(type);
                    // The control center listens to Instance only, while it also takes plug-in
                    // sets from other instances (downloads, album lists): all report there.
                    plugin.Host = Instance;
                    plugin.customer = plugin;
                    table[plugin.PluginGUID] = plugin;
                }
                catch (Exception)
                {
                }
            }
            return table;
        }

        /// <summary>
        /// The class PlugIn in the assembly's root namespace (internal), as every plug-in names it.
        /// </summary>
        private static Type FindPlugInType(Assembly assembly)
        {
            Type type = assembly.GetType(assembly.GetName().Name + ".PlugIn");
            return type != null && typeof(DFPlugin).IsAssignableFrom(type) ? type : null;
        }
    }
}
