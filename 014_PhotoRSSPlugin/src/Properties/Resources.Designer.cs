namespace PhotoRSSPlugin.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PhotoRSSPlugin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string Button_Cancel {
            get {
                return ResourceManager.GetString("Button_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        internal static string Button_Confirm {
            get {
                return ResourceManager.GetString("Button_Confirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default.
        /// </summary>
        internal static string Button_Default {
            get {
                return ResourceManager.GetString("Button_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Done.
        /// </summary>
        internal static string Button_Done {
            get {
                return ResourceManager.GetString("Button_Done", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next.
        /// </summary>
        internal static string Button_Next {
            get {
                return ResourceManager.GetString("Button_Next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modify Photo RSS channel: .
        /// </summary>
        internal static string Modify_Window_Title {
            get {
                return ResourceManager.GetString("Modify_Window_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Channel name:.
        /// </summary>
        internal static string String_Fill_ChannelName_Description {
            get {
                return ResourceManager.GetString("String_Fill_ChannelName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Channel name required.
        /// </summary>
        internal static string String_MessageBox_ChannelName_Caption {
            get {
                return ResourceManager.GetString("String_MessageBox_ChannelName_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a channel name..
        /// </summary>
        internal static string String_MessageBox_ChannelName_Message {
            get {
                return ResourceManager.GetString("String_MessageBox_ChannelName_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid RSS feed.
        /// </summary>
        internal static string String_MessageBox_Invalid_RSS_Caption {
            get {
                return ResourceManager.GetString("String_MessageBox_Invalid_RSS_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This address is not a photo RSS feed..
        /// </summary>
        internal static string String_MessageBox_Invalid_RSS_Message {
            get {
                return ResourceManager.GetString("String_MessageBox_Invalid_RSS_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Channel source:.
        /// </summary>
        internal static string String_Modify_ChannelResource {
            get {
                return ResourceManager.GetString("String_Modify_ChannelResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Photo RSS feed.
        /// </summary>
        internal static string String_Plugin_Name {
            get {
                return ResourceManager.GetString("String_Plugin_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subscribe to a photo RSS feed..
        /// </summary>
        internal static string String_Plunin_Description {
            get {
                return ResourceManager.GetString("String_Plunin_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Photo RSS channel.
        /// </summary>
        internal static string String_Title {
            get {
                return ResourceManager.GetString("String_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the address of a photo RSS feed:.
        /// </summary>
        internal static string String_WebSite_Title {
            get {
                return ResourceManager.GetString("String_WebSite_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Feed address:.
        /// </summary>
        internal static string String_Website_Description {
            get {
                return ResourceManager.GetString("String_Website_Description", resourceCulture);
            }
        }
    }
}
