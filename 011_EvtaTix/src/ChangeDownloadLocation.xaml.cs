/*
 * Lets the user choose a new folder for the download path stored in a GeneralSetting, then either
 * moves the existing contents there or only switches the path. Browse and Next build the target
 * path, append the default directory name and check the projected path lengths with
 * CheckPathValid. Yes moves the data and No only creates the folder and saves the path. A move on
 * the same drive runs synchronously through File.Move and Directory.Move. A move to another drive
 * copies file by file on a background thread, which reports progress through the dispatcher and
 * stops when the UI thread sets _cancelMove.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Forms;
using System.Diagnostics;
using DigitalFrame.StructureDefine;

namespace EvtaTix
{
    /// <summary>
    /// ChangeDownloadLocation.xaml 的互動邏輯
    /// </summary>
    public partial class ChangeDownloadLocation : Window
    {
        /// <summary>
        /// GUIDs of the photo libraries. Some same-drive branches of bnYes_Click move only the
        /// top-level folders whose names appear in this list.
        /// </summary>
        List<string> photoLibraryGUID = new List<string>();
        GeneralSetting _setting;
        /// <summary>
        /// The download path when the window opened. It is the source of any move, and the new path
        /// is compared with it by prefix to choose a move strategy.
        /// </summary>
        string _oldPath;
        /// <summary>
        /// Set only when a cross-drive copy starts. bnCancel_Click checks it to choose between
        /// asking for confirmation and closing at once.
        /// </summary>
        Thread thread_MoveFiles;
        /// <summary>
        /// Written on the UI thread and read by the worker in DoMoveFile before each file, so it is
        /// volatile to make the write visible across threads.
        /// </summary>
        volatile bool _cancelMove;

        /// <summary>
        /// bnNext_Click appends this as the last folder of any chosen path. The subfolder branches
        /// of bnYes_Click use it to recognise the target folder among the path segments.
        /// </summary>
        string _defaultDirectoryName = "DORMETRO_EyeStage";

        /// <summary>
        /// The Tag property must hold an evtaTixMain before Yes or No is used, because those paths
        /// cast Tag to that type.
        /// </summary>
        public ChangeDownloadLocation(GeneralSetting setting, List<string> photoLibraryGUIDs)
        {
            InitializeComponent();
            _setting = setting;
            _oldPath = setting.DownloadPath;
            textPath.Text = setting.DownloadPath;
            this.photoLibraryGUID = photoLibraryGUIDs;

            this.textDescription_Next.Text = Properties.Resources.ChangeMyGalleryLocation_Description_Next;

            this.Closing += new System.ComponentModel.CancelEventHandler(ChangeDownloadLocation_Closing);
        }

        void ChangeDownloadLocation_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (thread_MoveFiles != null)
            {   //如果視窗關閉 但還有檔案正在移動時 應要停止執行緒
                thread_MoveFiles = null;
            }
        }

        private void Header_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// While a copy runs, the worker is paused so that no further files are copied while the
        /// question is shown. On Yes the flag is set first and the worker resumed, so its next
        /// DoMoveFile call throws OperationCanceledException and the worker deletes the partial
        /// copy.
        /// </summary>
        private void bnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (thread_MoveFiles != null)
            {   //如果視窗關閉 但還有檔案正在移動時 應要停止執行緒
                thread_MoveFiles.Suspend();
                string caption = Properties.Resources.ChangeMyGalleryLocation_CancelMoving_Caption;
                string msg = Properties.Resources.ChangeMyGalleryLocation_CancelMoving_Message;
                
                if (System.Windows.MessageBox.Show(msg, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    _cancelMove = true;
                    thread_MoveFiles.Resume();
                    // IsCancel true closes the window without passing the setting to the main
                    // window, so the old download path stays in effect.
                    CloseWindowInThread(true);
                }
                else
                {
                    thread_MoveFiles.Resume();
                }
            }
            else
                Close();
        }

        private void bnBrowse_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The dialog opens at the current text. SelectedPath is read whatever button closes
            // the dialog.
            FolderBrowserDialog fbDialog = new FolderBrowserDialog();
            fbDialog.SelectedPath = textPath.Text;
            fbDialog.ShowDialog();

            string path = fbDialog.SelectedPath; 

            // A trailing backslash is added so that bnNext_Click's split ends with an empty
            // element and later code can append folder names directly. For example, "E:\Data"
            // becomes "E:\Data\".
            if (path[path.Length-1] != '\\')
            {
                path += "\\";
            }
            textPath.Text = path;

            // Next is enabled only when the chosen path differs from the original one.
            // Re-selecting the current folder disables it again.
            buttonNext.IsEnabled = textPath.Text != _oldPath ? true : false;

        }

        private void bnNext_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string path = textPath.Text;
            // For example, "E:\Data\" splits into "E:", "Data" and "", so index Length-2 is the
            // last folder name "Data". It differs from the default name, so the result is
            // "E:\Data\" plus the default name and a backslash.
            string[] dirName = path.Split('\\');
            if (dirName[dirName.Length-2] != _defaultDirectoryName)
            {
                path += _defaultDirectoryName + "\\";
            }

            try
            {
                // On failure the window stays on the browse step with the unchanged text, so the
                // user can pick a shorter location.
                if (!CheckPathValid(path))
                {
                    string caption = Properties.Resources.ChangeMyGalleryLocation_PathTooLong_Caption;
                    string message = Properties.Resources.ChangeMyGalleryLocation_PathTooLong_Message;
                    
                    System.Windows.MessageBox.Show(message, caption);
                    return;
                }

                // This switches from the browse step to the confirmation step, where Yes moves the
                // contents and No only switches the path.
                spButtonNext.Visibility = Visibility.Collapsed;
                buttonBrowse.Visibility = Visibility.Collapsed;

                textDescription_Next.Visibility = Visibility.Visible;
                spButtonYesNo.Visibility = Visibility.Visible;

                textPath.Text = path;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine( ex.Message.ToString());
            }
        }

        private void bnYes_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string newPath = textPath.Text;
            try
            {
                DirectoryInfo oldDirInfo = new DirectoryInfo(this._oldPath);
                DirectoryInfo newDirInfo = new DirectoryInfo(newPath);
                // A missing source folder is created so that the size check and the move steps
                // below have a directory to enumerate.
                if (!oldDirInfo.Exists)
                {
                    oldDirInfo.Create();
                }

                // This compares the total bytes under the old tree with the free space on the new
                // path's drive root. Nothing is moved when they would not fit.
                long oldDirSize = DirSize(oldDirInfo);
                DriveInfo newDriveInfo = new DriveInfo(newDirInfo.Root.Name);
                if (oldDirSize > newDriveInfo.TotalFreeSpace)
                {
                    string message = Properties.Resources.ChangeMyGalleryLocation_SpaceFull;
                    System.Windows.MessageBox.Show(message);
                    return;
                }

                // On the same drive, files and folders are renamed in place. Across drives they
                // must be copied, which is done on the worker thread below.
                if (newDirInfo.Root.Name == oldDirInfo.Root.Name)
                {
                    // Each comparison checks only the length of one path, so together they are
                    // true when either path is a prefix of the other, meaning one folder lies
                    // inside the other. For example, old "D:\A\" and new "D:\A\G\H\default\" match
                    // the first comparison.
                    if (String.Compare(_oldPath, 0, newPath, 0, _oldPath.Length) == 0 || String.Compare(newPath, 0, _oldPath, 0, newPath.Length) == 0)
                    {// 如果子資料夾
                        // Loose files at the top of the old folder are moved first, directly into
                        // the new folder.
                        FileInfo[] fis = oldDirInfo.GetFiles();
                        if (!newDirInfo.Exists)
                        {
                            newDirInfo.Create();
                        }

                        foreach (FileInfo fi in fis)
                        {
                            File.Move(fi.FullName, newPath + "\\" + fi.Name);
                        }

                        // This is the part of the longer path that lies past the shorter one,
                        // split on backslashes. For example, old "D:\A\" and new
                        // "D:\A\G\DORMETRO_EyeStage\" give "G\DORMETRO_EyeStage\", which splits
                        // into "G", "DORMETRO_EyeStage" and "". Index 0 names the folder at the
                        // same level as the shorter path's contents.
                        string[] relativePathParts = null;
                        if (newPath.Length > _oldPath.Length)
                        {
                            relativePathParts = newPath.Remove(0, _oldPath.Length).Split('\\');
                        }
                        else
                        {
                            relativePathParts = _oldPath.Remove(0, newPath.Length).Split('\\');
                        }

                        string dirNameInSameLevel = relativePathParts[0];
                        string dirNameInNextLevel = null;

                        // A second segment other than the default name means the target lies two
                        // folders deep. For example, old "D:\A\" and new "D:\A\G\H\default\" give
                        // the parts "G", "H", default and "", so dirNameInNextLevel is "H".
                        if (relativePathParts[1] != _defaultDirectoryName)
                        {
                            dirNameInNextLevel = relativePathParts[1];
                        }

                        DirectoryInfo[] dis = oldDirInfo.GetDirectories();
                        if (dirNameInNextLevel != null)
                        {
                            foreach (DirectoryInfo di in dis)
                            {
                                // Folder G holds the target, so it cannot be moved whole. Its
                                // files go to newPath plus "G", and its subfolders are moved there
                                // too, except H.
                                if (di.Name == dirNameInSameLevel)
                                {
                                    string newDirectory = newPath + di.Name;

                                    FileInfo[] subFis = di.GetFiles();
                                    if (!Directory.Exists(newDirectory))
                                    {
                                        Directory.CreateDirectory(newDirectory);
                                    }
                                    foreach (FileInfo fi in subFis)
                                    {
                                        File.Move(fi.FullName, newDirectory + "\\" + fi.Name);
                                    }
                                    DirectoryInfo[] subDis = di.GetDirectories();
                                    foreach (DirectoryInfo di2 in subDis)
                                    {
                                        string newSubDirectory = newDirectory + "\\" + di2.Name;

                                        // H contains the target folder itself, so only its loose
                                        // files are moved. H's own subfolders are left where they
                                        // are.
                                        if (di2.Name == dirNameInNextLevel)
                                        {
                                            FileInfo[] subFis2 = di2.GetFiles();
                                            if (!Directory.Exists(newSubDirectory))
                                            {
                                                Directory.CreateDirectory(newSubDirectory);
                                            }
                                            foreach (FileInfo fi in subFis2)
                                            {
                                                File.Move(fi.FullName, newSubDirectory + "\\" + fi.Name);
                                            }
                                        }
                                        else
                                        {
                                            Directory.Move(di2.FullName, newSubDirectory);
                                        }
                                    }
                                }
                            }


                            // Every other top-level folder is moved whole into the new path. This
                            // branch does not check the GUID list.
                            foreach (DirectoryInfo di in dis)
                            {
                                if (dirNameInNextLevel != null && di.Name != dirNameInSameLevel)
                                {
                                    string newDirectory = newPath + di.Name;
                                    Directory.Move(di.FullName, newDirectory);
                                }
                            }
                        }
                        else
                        {   // 如果newPath 共用存在的資料夾 只需搬移指定GUID名稱的資料夾
                            // Here G directly contains the target folder. G's files and all its
                            // subfolders except the target are moved to newPath plus G's name.
                            foreach (DirectoryInfo di in dis)
                            {
                                if (di.Name == dirNameInSameLevel)
                                {
                                    string newDirectory = newPath + di.Name;

                                    FileInfo[] subFis = di.GetFiles();
                                    if (!Directory.Exists(newDirectory))
                                    {
                                        Directory.CreateDirectory(newDirectory);
                                    }
                                    foreach (FileInfo fi in subFis)
                                    {
                                        File.Move(fi.FullName, newDirectory + "\\" + fi.Name);
                                    }
                                    DirectoryInfo[] subDis = di.GetDirectories();
                                    foreach (DirectoryInfo di2 in subDis)
                                    {
                                        string newSubDirectory = newDirectory + "\\" + di2.Name;

                                        if (di2.Name != _defaultDirectoryName)
                                        {
                                            Directory.Move(di2.FullName, newSubDirectory);
                                        }
                                    }
                                }
                            }

                            // Of the other top-level folders, only those named in the GUID list
                            // follow to the new path.
                            foreach (DirectoryInfo di in dis)
                            {
                                if (di.Name != dirNameInSameLevel && photoLibraryGUID.Contains(di.Name))
                                {
                                    string newDirectory = newPath + di.Name;
                                    Directory.Move(di.FullName, newDirectory);
                                }
                            }
                        }
                    }
                    else if (newPath.StartsWith(_oldPath) || _oldPath.StartsWith(newPath))
                    {
                        // Top-level files move into the new folder, which is created before the
                        // first file if needed. After that, only folders named in the GUID list
                        // are moved.
                        FileInfo[] fis = oldDirInfo.GetFiles();
                        foreach (FileInfo fi in fis)
                        {
                            if (!newDirInfo.Exists)
                            {
                                newDirInfo.Create();
                            }
                            File.Move(fi.FullName, newPath + "\\" + fi.Name);
                        }

                        DirectoryInfo[] dis = oldDirInfo.GetDirectories();

                        foreach (DirectoryInfo di in dis)
                        {
                            if (photoLibraryGUID.Contains(di.Name))
                            {
                                string newDirectory = newPath + di.Name;
                                Directory.Move(di.FullName, newDirectory);
                            }
                        }
                    }
                    else
                    {
                        // The two folders do not contain each other, so the whole tree is renamed
                        // in one call. Directory.Move throws if newPath already exists, and the
                        // outer catch shows that message.
                        Directory.Move(_oldPath, newPath);  
                    }

                    // The path is saved and the main window notified synchronously before the
                    // confirmation, because no worker thread is involved on this path.
                    _setting.DownloadPath = newPath;
                    ((evtaTixMain)this.Tag).Menuitem_ChangeDownloadLocation_Setting(System.Windows.MessageBoxResult.Yes, _setting);
                    string message = Properties.Resources.ChangeMyGalleryLocation_Done;
                    System.Windows.MessageBox.Show(message);
                    Close();
                }
                else
                {
                    if (newDirInfo.Exists)
                    {//因不支援覆蓋 故要刪除再重建
                        newDirInfo.Delete(true);
                        // A fresh DirectoryInfo is made because DirectoryInfo caches its state.
                        // The worker then sees a folder that does not exist yet.
                        newDirInfo = new DirectoryInfo(newPath);
                    }
                    // These buttons are disabled so the path cannot change and a second move
                    // cannot start. Cancel stays available to stop the copy.
                    buttonYes.IsEnabled = false;
                    buttonNo.IsEnabled = false;
                    buttonBrowse.IsEnabled = false;
                    // The worker copies everything, then deletes the old tree as best it can,
                    // saves the path and closes the window. A cancel deletes the partial copy and
                    // returns without closing, because bnCancel_Click closes the window. Any other
                    // error is shown and the window closes without saving.
                    thread_MoveFiles = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            DoMoveFolder(oldDirInfo, newDirInfo);
                        }
                        catch (Exception moveEx)
                        {
                            if (moveEx is OperationCanceledException)
                            {
                                try { newDirInfo.Delete(true); }
                                catch (Exception) { }
                                return;
                            }
                            System.Windows.MessageBox.Show(moveEx.Message);
                            CloseWindowInThread(true);
                            return;
                        }
                        try { oldDirInfo.Delete(true); }
                        catch (Exception) { }
                        _setting.DownloadPath = newPath;
                        string message = Properties.Resources.ChangeMyGalleryLocation_Done;
                        System.Windows.MessageBox.Show(message);

                        // IsCancel false makes CloseWindowInThread pass the updated setting to the
                        // main window on the UI thread.
                        CloseWindowInThread(false);
                    }));
                    // As a background thread, the worker does not keep the process alive if the
                    // application exits during the copy.
                    thread_MoveFiles.IsBackground = true;
                    thread_MoveFiles.Start();
                    // The status area appears at once, and DoMoveFile then updates its text with
                    // each source file before copying it.
                    borderCurrentStatus.Visibility = Visibility.Visible;
                    textCurrentStatusDesciption.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                // Errors from the setup, the size check or the same-drive moves are only shown.
                // The window stays open and the setting is unchanged.
                System.Windows.MessageBox.Show(ex.Message);
                StackTrace _st = new StackTrace(ex, true);
            }
        }

        /// <summary>
        /// This keeps the old contents where they are and only makes sure the new folder exists. It
        /// then saves the path and notifies the main window with No.
        /// </summary>
        private void bnNo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                string newPath = textPath.Text;
                if (!Directory.Exists(newPath))
                {
                    Directory.CreateDirectory(newPath);
                }
                _setting.DownloadPath = newPath;
                ((evtaTixMain)this.Tag).Menuitem_ChangeDownloadLocation_Setting(System.Windows.MessageBoxResult.No, _setting);
                Close();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The length of the new path plus a fixed 73 characters must not exceed 248. Adding the
        /// longest file name under the old folder and 4 more must not exceed 260. For example, a
        /// 100-character path gives 173 and passes the first check; a longest name of 80 gives 257
        /// and passes, while 84 gives 261 and fails.
        /// </summary>
        public bool CheckPathValid(string newPath)
        {
            const int maxPathLength = 248;

            int basicPathLength = newPath.Length + 73;

            if ((basicPathLength) > maxPathLength)
                return false;

            string oldPath = _oldPath;

            // This resets the running maximum that SearchLongestFile updates across its recursion.
            longestFileNameLength = 0;
            // If the old folder is missing, only the fixed-length check applies.
            if (Directory.Exists(oldPath))
            {
                int
                    longestLength = SearchLongestFile(new DirectoryInfo(oldPath));

                if ((basicPathLength + longestLength + 4) > (maxPathLength + 12))
                {   //[12] for file extension
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The running maximum of name lengths, shared across the recursion of SearchLongestFile.
        /// It is reset by CheckPathValid before each search.
        /// </summary>
        int longestFileNameLength;

        /// <summary>
        /// The search goes depth-first. Only folders without subfolders have their file names
        /// measured, and a folder with subfolders contributes just its children's results. The
        /// returned value is the maximum found so far in the whole search, not only in this
        /// subtree.
        /// </summary>
        private int SearchLongestFile(DirectoryInfo dirInfo)
        {
            if (dirInfo.GetDirectories().Length > 0) //內含資料夾
            {
                DirectoryInfo[] subDirInfo = dirInfo.GetDirectories();
                for (int i = 0; i < subDirInfo.Length; i++)
                {
                    int
                       childLongestLength = SearchLongestFile(subDirInfo[i]);
                    if (longestFileNameLength < childLongestLength)
                        longestFileNameLength = childLongestLength;
                }
            }
            else
            {
                int
                       childLongestLength = GetLongestFileName(dirInfo.GetFiles());
                if (longestFileNameLength < childLongestLength)
                    longestFileNameLength = childLongestLength;
            }

            return longestFileNameLength;
        }

        /// <summary>
        /// This measures only the file name, not the full path. An empty array gives 0.
        /// </summary>
        private int GetLongestFileName(FileInfo[] files)
        {
            int longestLength = 0;
            for (int j = 0; j < files.Length; j++)
            {
                int length = files[j].Name.Length;
                if (longestLength < length)
                    longestLength = length;
            }
            return longestLength;
        }

        #region MoveDirectory
        /// <summary>
        /// This sums the file lengths in bytes over the whole tree, recursing into every subfolder.
        /// bnYes_Click uses the total for its free-space check.
        /// </summary>
        long DirSize(DirectoryInfo d)
        {
            long totalSize = 0;
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                totalSize += fi.Length;
            }
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                totalSize += DirSize(di);
            }
            return totalSize;
        }

        /// <summary>
        /// Despite its name, this copies rather than moves, and the source is deleted afterwards by
        /// bnYes_Click's worker. Each destination subfolder that already exists is deleted and
        /// recreated, so the copy starts empty. Recursion is depth-first, so a cancel stops partway
        /// through the tree.
        /// </summary>
        private void DoMoveFolder(DirectoryInfo source, DirectoryInfo destination)
        {
            FileInfo[] fis = source.GetFiles();
            if (!destination.Exists)
            {
                destination.Create();
            }

            foreach (FileInfo fi in fis)
            {
                DoMoveFile(fi.FullName, destination.FullName);
            }

            //子目录复制 
            DirectoryInfo[] dis = source.GetDirectories();
            foreach (DirectoryInfo dictInfo in dis)
            {
                DirectoryInfo destinationDirectory = new DirectoryInfo(destination.FullName + @"\" + dictInfo.Name);
                if (destinationDirectory.Exists)
                {
                    destinationDirectory.Delete(true);
                }
                destinationDirectory.Create();

                this.DoMoveFolder(dictInfo, destinationDirectory);
            }
        }

        private void DoMoveFile(string source, string destination)
        {
            // Checking here, before each file, means a cancel takes effect at the next file
            // boundary. The exception unwinds through every recursive DoMoveFolder call to the
            // worker's catch.
            if (_cancelMove)
            {
                throw new OperationCanceledException();
            }
            string destinationFile = String.Empty;
            if (destination[destination.Length - 1] != '\\')
            {
                destinationFile = destination + "\\" + System.IO.Path.GetFileName(source);
            }
            else
            {
                destinationFile = destination + System.IO.Path.GetFileName(source);
            }
            // File.Copy without the overwrite argument throws when the target exists, so any
            // existing file is deleted first.
            if (File.Exists(destinationFile))
            {
                File.Delete(destinationFile);
            }
            // The status text can be set only on the UI thread. The worker blocks on Invoke until
            // the label shows the current source file.
            if (!textCurrentState.Dispatcher.CheckAccess())
            {
                textCurrentState.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdateStatus(() =>
                {
                    textCurrentState.Text = source;
                }));
            }
            //檔案複製
            File.Copy(source, destinationFile);
        }

        /// <summary>
        /// A parameterless delegate that wraps the lambdas passed to Dispatcher.Invoke.
        /// </summary>
        private delegate void UpdateStatus();
#endregion

        /// <summary>
        /// Both the worker and bnCancel_Click call this. Invoke runs the closing on the UI thread,
        /// and only a finished copy (IsCancel false) passes the setting to the main window first.
        /// </summary>
        private void CloseWindowInThread(bool IsCancel)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdateStatus(() =>
            {
                if (!IsCancel)
                    ((evtaTixMain)this.Tag).Menuitem_ChangeDownloadLocation_Setting(System.Windows.MessageBoxResult.Yes, _setting);
                this.Close();

            }));
        }
    }
}
