namespace DigitalFrameServer.Properties {
    /// <summary>
    ///   Kelas sumberdaya bertipe kuat, digunakan untuk pencarian string yang dilokalkan, dsb.
    /// </summary>
    // Kelas ini dibuat secara otomatis oleh kelas StronglyTypedResourceBuilder
    // melalui sebuah alat seperti ResGen atau Visual Studio.
    // Untuk menambah atau menghapus anggota, edit berkas .ResX lalu jalankan kembali ResGen
    // dengan pilihan /str, atau bangun ulang proyek VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Mengembalikan instance ResourceManager yang di-cache yang digunakan oleh kelas ini.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DigitalFrameServer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Menimpa properti CurrentUICulture dari thread saat ini untuk semua
        ///   pencarian sumber daya menggunakan kelas sumberdaya bertipe kuat ini.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan Album.
        /// </summary>
        internal static string AlbumName {
            get {
                return ResourceManager.GetString("AlbumName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan All.
        /// </summary>
        internal static string AllChannels {
            get {
                return ResourceManager.GetString("AllChannels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan Channel.
        /// </summary>
        internal static string ChannelName {
            get {
                return ResourceManager.GetString("ChannelName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan Reading albums (L337).
        /// </summary>
        internal static string Reading {
            get {
                return ResourceManager.GetString("Reading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan Connection timeout, try again later.
        /// </summary>
        internal static string SHOW_CONNECTION_TIMEOUT {
            get {
                return ResourceManager.GetString("SHOW_CONNECTION_TIMEOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan Go to.
        /// </summary>
        internal static string SHOW_GOTO {
            get {
                return ResourceManager.GetString("SHOW_GOTO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan No albums.
        /// </summary>
        internal static string SHOW_NO_ALBUM {
            get {
                return ResourceManager.GetString("SHOW_NO_ALBUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan You have not selected the channels.
        /// </summary>
        internal static string SHOW_NO_CHOOSED_CHANNEL {
            get {
                return ResourceManager.GetString("SHOW_NO_CHOOSED_CHANNEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan No connection.
        /// </summary>
        internal static string SHOW_NO_CONNECTION {
            get {
                return ResourceManager.GetString("SHOW_NO_CONNECTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan No photos.
        /// </summary>
        internal static string SHOW_NO_PHOTO {
            get {
                return ResourceManager.GetString("SHOW_NO_PHOTO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan You didnt set the selected channels.
        /// </summary>
        internal static string SHOW_NO_SETTING_CHANNEL {
            get {
                return ResourceManager.GetString("SHOW_NO_SETTING_CHANNEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan You have not specify channel yet.
        /// </summary>
        internal static string SHOW_NO_SPECIFY_CHANNEL {
            get {
                return ResourceManager.GetString("SHOW_NO_SPECIFY_CHANNEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan No such channels, please check your choice.
        /// </summary>
        internal static string SHOW_NO_SUCH_CHANNEL {
            get {
                return ResourceManager.GetString("SHOW_NO_SUCH_CHANNEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan Reload.
        /// </summary>
        internal static string SHOW_REFREASH {
            get {
                return ResourceManager.GetString("SHOW_REFREASH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mencari string yang dilokalkan serupa dengan Save.
        /// </summary>
        internal static string SHOW_SAVE {
            get {
                return ResourceManager.GetString("SHOW_SAVE", resourceCulture);
            }
        }
    }
}
