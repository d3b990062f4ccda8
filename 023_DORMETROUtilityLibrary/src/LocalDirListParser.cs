/*
 * Lists the image files under LocalPath and its subdirectories as PhotoInfo entries with file
 * URIs, filling the same ListParser fields as the server parser. LocalPath must name an existing
 * directory, otherwise DirectoryInfo or GetFiles throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DORMETRO.UtilityLibrary.InstantPictureWeb;

namespace DORMETRO.UtilityLibrary
{
    public class LocalDirListParser : ListParser
    {
        public LocalDirListParser()
            : base()
        {
        }

        public override void Parse()
        {
            photos = new List<PhotoInfo>();

            DirectoryInfo dirInfo = new DirectoryInfo(LocalPath);
            List<FileInfo> files = new List<FileInfo>();

            foreach (string supportedType in supportedTypes)
            {
                // Files are collected one extension at a time, so the result is grouped by
                // extension rather than sorted by name.
                files.AddRange(dirInfo.GetFiles(("*" + supportedType), SearchOption.AllDirectories));
            }
            for (int i = 0; i < files.Count; i++)
            {
                FileInfo _file = files[i];
                PhotoInfo _photo = new PhotoInfo();
                _photo.viewCount = 0;
                _photo.title = _file.Name;
                _photo.id = "1234";
                _photo.AuthenticateRequired = false;

                _photo.ImageUri = new Uri(@"file://" + _file.FullName);
                _photo.ThumbnailUri = new Uri("file:/" + _file.FullName);
                // The test open drops files that cannot be read, such as locked or access-denied
                // ones, without reporting them.
                try
                {
                    FileStream fs = _file.OpenRead();
                    photos.Add(_photo);
                    fs.Close();
                }
                catch
                {
                }
            }
            // Counts every file found, including ones skipped above, so PhotoCounts can exceed
            // Photos.Count. Code 0 and "ok" are set whatever was found.
            photoCounts = files.Count;
            responseCode = 0;
            responseMsg = "ok";
        }

        private String localPath = String.Empty;
        private readonly String[] supportedTypes = new String[] { ".jpg", ".jpeg", ".bmp", ".png", ".gif"};

        public string LocalPath
        {
            get
            {
                return localPath;
            }
            set
            {
                localPath = value;
            }
        }
    }
}
