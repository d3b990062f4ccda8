// Stand-in for Facebook's store of users, friends, albums and photos behind its REST service, read from a local folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace FacebookService
{
    public class Account
    {
        public string Uid, Name, Folder;
        public List<Account> Friends = new List<Account>();
        public List<PhotoAlbum> Albums = new List<PhotoAlbum>();
    }

    public class PhotoAlbum
    {
        public string Aid, Name, Folder;
        public Account Owner;
        public List<Picture> Photos = new List<Picture>();
    }

    public class Picture
    {
        public string Pid, Caption, Path;
    }

    /// <summary>
    /// The users under a folder: each subfolder is a user named after it, each subfolder of a
    /// user is one of the user's albums holding its JPEG photos, and a user's friends.txt names
    /// the user's friends, one a line (friendship goes both ways). Ids are numbered in path order,
    /// so they stay the same for the same folder.
    /// </summary>
    public class Library
    {
        public List<Account> Accounts = new List<Account>();
        public Dictionary<string, PhotoAlbum> AlbumById = new Dictionary<string, PhotoAlbum>();
        public Dictionary<string, Picture> PhotoById = new Dictionary<string, Picture>();

        public Library(string folder)
        {
            foreach (string userFolder in Sorted(Directory.GetDirectories(folder)))
            {
                Account account = new Account();
                account.Name = System.IO.Path.GetFileName(userFolder);
                account.Folder = userFolder;
                account.Uid = (100000001 + Accounts.Count).ToString();
                Accounts.Add(account);
                foreach (string albumFolder in Sorted(Directory.GetDirectories(userFolder)))
                {
                    PhotoAlbum album = new PhotoAlbum();
                    album.Aid = account.Uid + "_" + (account.Albums.Count + 1);
                    album.Name = System.IO.Path.GetFileName(albumFolder);
                    album.Folder = albumFolder;
                    album.Owner = account;
                    account.Albums.Add(album);
                    AlbumById[album.Aid] = album;
                    foreach (string file in Sorted(Directory.GetFiles(albumFolder)))
                    {
                        string ext = System.IO.Path.GetExtension(file).ToLowerInvariant();
                        if (ext != ".jpg" && ext != ".jpeg") continue;
                        Picture photo = new Picture();
                        photo.Pid = album.Aid + "_" + (album.Photos.Count + 1);
                        photo.Caption = System.IO.Path.GetFileNameWithoutExtension(file);
                        photo.Path = file;
                        album.Photos.Add(photo);
                        PhotoById[photo.Pid] = photo;
                    }
                }
            }
            foreach (Account account in Accounts)
            {
                string list = System.IO.Path.Combine(account.Folder, "friends.txt");
                if (!File.Exists(list)) continue;
                foreach (string line in File.ReadAllLines(list))
                {
                    Account friend = FindAccount(line.Trim());
                    if (friend == null || friend == account) continue;
                    if (!account.Friends.Contains(friend)) account.Friends.Add(friend);
                    if (!friend.Friends.Contains(account)) friend.Friends.Add(account);
                }
            }
        }

        public Account FindAccount(string nameOrUid)
        {
            foreach (Account a in Accounts)
                if (string.Equals(a.Name, nameOrUid, StringComparison.OrdinalIgnoreCase) || a.Uid == nameOrUid) return a;
            return null;
        }

        private static string[] Sorted(string[] paths)
        {
            Array.Sort(paths, StringComparer.Ordinal);
            return paths;
        }
    }
}
