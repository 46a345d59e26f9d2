// Stand-in for the phone (a device): a folder of this machine stands for the phone's file system,
// phone path "/a/b" being "<folder>/a/b". The phone is attached while the folder exists.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// Called as a transfer goes; setting cancel stops it.
    /// </summary>
    public delegate void DataTransferProgressEventHandler(long total, long completed, int speed, string text, ref bool cancel);

    /// <summary>
    /// Called when a transfer has ended.
    /// </summary>
    public delegate void DataTransferCompletedEventHandler(DataTransferCompletedEventArgs e);

    /// <summary>
    /// Called when the phone is attached or detached.
    /// </summary>
    public delegate void iPhoneConnectEventHandler(object sender, NotificationMessage args);

    /// <summary>
    /// What happened to the phone's connection.
    /// </summary>
    public enum ConnectNotificationMessage
    {
        Attached,
        Detached
    }

    /// <summary>
    /// A connection message of the phone.
    /// </summary>
    public class NotificationMessage : EventArgs
    {
        public ConnectNotificationMessage Message { get; set; }
    }

    /// <summary>
    /// The end of a transfer.
    /// </summary>
    public class DataTransferCompletedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Phone paths of the recordings' databases and folders.
    /// </summary>
    public class CommonPath
    {
        public string VoiceMemos_DB { get { return "/var/mobile/Media/Recordings/Recordings.db"; } }
        public string Pxl_SpeakEasy_DB { get { return "/var/mobile/Library/SpeakEasy/speakeasydb.sql"; } }
        public string Pxl_SpeakEasy_Folder { get { return "/var/mobile/Library/SpeakEasy/Recordings/"; } }
        public string IPA_Folder { get { return "/var/mobile/Applications/"; } }
    }

    /// <summary>
    /// The phone, on a folder of this machine.
    /// </summary>
    public class iPhoneInterface
    {
        private const int ChunkSize = 64 * 1024;
        private readonly string root;
        private readonly Timer cableTimer;

        /// <summary>
        /// The phone whose file system is the given folder.
        /// </summary>
        public iPhoneInterface(string folder)
        {
            this.root = Path.GetFullPath(folder);
            this.CommonPath = new CommonPath();
            this.VersionNumber = 400;
            this.IsConnected = Directory.Exists(this.root);
            this.cableTimer = new Timer(this.CheckCable, null, 1000, 1000);
        }

        /// <summary>
        /// Raised, on a timer's thread, when the folder goes away or comes back.
        /// </summary>
        public event iPhoneConnectEventHandler ConnectEvent;

        public CommonPath CommonPath { get; private set; }

        /// <summary>
        /// The iOS version as a number, e.g. 400 for 4.0.0.
        /// </summary>
        public int VersionNumber { get; set; }

        public bool IsConnected { get; private set; }

        public bool Exists(string phonePath)
        {
            string path = this.ToLocal(phonePath);
            return File.Exists(path) || Directory.Exists(path);
        }

        public bool IsDirectory(string phonePath)
        {
            return Directory.Exists(this.ToLocal(phonePath));
        }

        /// <summary>
        /// The file's size, 0 where it is missing.
        /// </summary>
        public long FileSize(string phonePath)
        {
            FileInfo info = new FileInfo(this.ToLocal(phonePath));
            return info.Exists ? info.Length : 0;
        }

        /// <summary>
        /// The names of the folders in a phone folder, none where it is missing.
        /// </summary>
        public string[] GetDirectories(string phonePath)
        {
            string path = this.ToLocal(phonePath);
            return Directory.Exists(path) ? Array.ConvertAll(Directory.GetDirectories(path), Path.GetFileName) : new string[0];
        }

        /// <summary>
        /// The names of the files in a phone folder, none where it is missing.
        /// </summary>
        public string[] GetFiles(string phonePath)
        {
            string path = this.ToLocal(phonePath);
            return Directory.Exists(path) ? Array.ConvertAll(Directory.GetFiles(path), Path.GetFileName) : new string[0];
        }

        public void DeleteFile(string phonePath)
        {
            File.Delete(this.ToLocal(phonePath));
        }

        /// <summary>
        /// Counts the files under the phone paths and adds up their sizes; false when it takes longer than the timeout.
        /// </summary>
        public bool ScanDir(List<string> phonePaths, ref int count, ref long size, int timeoutSeconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            Stack<string> paths = new Stack<string>(phonePaths.ConvertAll(this.ToLocal));
            while (paths.Count > 0)
            {
                if (watch.Elapsed.TotalSeconds > timeoutSeconds)
                {
                    return false;
                }

                string path = paths.Pop();
                if (Directory.Exists(path))
                {
                    foreach (string entry in Directory.GetFileSystemEntries(path))
                    {
                        paths.Push(entry);
                    }
                }
                else if (File.Exists(path))
                {
                    count++;
                    size += new FileInfo(path).Length;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies a phone file to the PC.
        /// </summary>
        public bool DownFromPhone(string phonePath, string pcPath)
        {
            return this.DownFromPhone(phonePath, pcPath, null, null);
        }

        /// <summary>
        /// Copies a phone file to the PC, telling the progress as it goes; a cancel stops it and leaves no file.
        /// </summary>
        public bool DownFromPhone(string phonePath, string pcPath, DataTransferProgressEventHandler progress, DataTransferCompletedEventHandler completed)
        {
            return this.Transfer(this.ToLocal(phonePath), pcPath, phonePath, progress, completed);
        }

        /// <summary>
        /// Copies a PC file to the phone, telling the progress as it goes; a cancel stops it and leaves no file.
        /// </summary>
        public bool CopyToPhone(string pcPath, string phonePath, DataTransferProgressEventHandler progress, DataTransferCompletedEventHandler completed)
        {
            return this.Transfer(pcPath, this.ToLocal(phonePath), phonePath, progress, completed);
        }

        private bool Transfer(string source, string target, string phonePath, DataTransferProgressEventHandler progress, DataTransferCompletedEventHandler completed)
        {
            if (!this.IsConnected || !File.Exists(source))
            {
                return false;
            }

            bool cancel = false;
            try
            {
                // Written beside the target first, so a stopped copy leaves the target as it was.
                string partPath = target + ".part";
                using (FileStream input = File.OpenRead(source))
                using (FileStream output = File.Create(partPath))
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    byte[] buffer = new byte[ChunkSize];
                    long done = 0;
                    int read;
                    while (!cancel && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        done += read;
                        if (progress != null)
                        {
                            int speed = (int)(done / Math.Max(watch.Elapsed.TotalSeconds, 0.001));
                            progress(input.Length, done, speed, phonePath, ref cancel);
                        }
                    }
                }

                if (cancel)
                {
                    File.Delete(partPath);
                }
                else
                {
                    File.Delete(target);
                    File.Move(partPath, target);
                }
            }
            catch (IOException)
            {
                return false;
            }

            if (completed != null)
            {
                completed(new DataTransferCompletedEventArgs());
            }

            return !cancel;
        }

        /// <summary>
        /// Phone path "/a/b" as "<folder>/a/b".
        /// </summary>
        private string ToLocal(string phonePath)
        {
            return Path.Combine(this.root, phonePath.TrimStart('/'));
        }

        /// <summary>
        /// Tells attach and detach: the folder is the cable.
        /// </summary>
        private void CheckCable(object state)
        {
            bool connected = Directory.Exists(this.root);
            if (connected != this.IsConnected)
            {
                this.IsConnected = connected;
                iPhoneConnectEventHandler handler = this.ConnectEvent;
                if (handler != null)
                {
                    handler(this, new NotificationMessage { Message = connected ? ConnectNotificationMessage.Attached : ConnectNotificationMessage.Detached });
                }
            }
        }
    }
}
