/*
 * Watches folders for file changes, holds each change in a shared queue until it has settled, then
 * either re-signs the file or logs it and raises FileChanged. FileSystemWatcher events go to
 * OnChanged, which keeps at most one NotifyEvent per path in a NotifyQueue fetched from MCache. A
 * one-second timer in FileWatcher drains entries older than 1000 ms under a static lock. Each
 * drained path with an extension is passed to Notifys.CheckNotify. When it passes and Signature is
 * on, FilesSignature stores a fresh RSA signature for the file; otherwise the pending ChangeInfo
 * names are logged and FileChanged fires. Callers set Signature before AddWatcher so existing
 * files get signed, then call Start to turn events on.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Meta;
using Meta.Diagnostics;
using Meta.Watching;
using Meta.Watching.ComponentModel;

namespace Meta.Watching
{
    /// <summary>
    /// Same shape as FileSystemEventHandler; FileChanged is raised with the AppFileSystemWatcher
    /// that saw the change as sender.
    /// </summary>
    public delegate void FileChangedEventHandler(object sender, FileSystemEventArgs e);

    /// <summary>
    /// Process-wide map from a file path to the RSA signature of that file's bytes, reached through
    /// Instance(); the static constructor builds the single instance before first use.
    /// </summary>
    public class FilesSignature
    {
        /// <summary>
        /// Keys are the ASCII decoding of the MD5 hash of the lower-cased path; values are the
        /// signature byte arrays.
        /// </summary>
        Hashtable signs;
        private static readonly FilesSignature _Instance;

        public static FilesSignature Instance()
        {
            return _Instance;
        }

        static FilesSignature()
        {
            _Instance=new FilesSignature();
        }

        private FilesSignature()
        {
            signs=new Hashtable();
        }

        /// <summary>
        /// A path that does not exist is skipped with nothing stored. Otherwise the whole file is
        /// read, signed through RSACrypto and stored under the path key, so the entry matches the
        /// content at the last signing.
        /// </summary>
        public void CreateSignature(string fileName)
        {
            if(!File.Exists(fileName))
                return;
            FileStream fs=File.OpenRead(fileName);
            byte[] buffer=new byte[fs.Length];
            fs.Read(buffer,0,buffer.Length);
            fs.Close();
            // The path is lower-cased before hashing, so "A.TXT" and "a.txt" land on the same
            // entry.
            byte[] keyBuffer=this.ComputeHash(fileName);
            byte[] sign=RSACrypto.CreateSignature(buffer);
            string key=Encoding.ASCII.GetString(keyBuffer);
            // Hashtable.Add throws on a key already present, so an earlier signature for the same
            // path is removed first.
            if(signs[key]!=null)
                signs.Remove(key);
            signs.Add(key,sign);
        }

        public void RemoveSignature(string fileName)
        {
            byte[] keyBuffer=this.ComputeHash(fileName);
            string key=Encoding.ASCII.GetString(keyBuffer);
            // Hashtable.Remove does nothing when the key is absent, so removing an unsigned path
            // is harmless.
            signs.Remove(key);
        }

        /// <summary>
        /// Returns null when no signature is stored for the path, or when the stored value is not a
        /// byte array.
        /// </summary>
        public byte[] SignedHashValue(string fileName)
        {
            byte[] keyBuffer=this.ComputeHash(fileName);
            string key=Encoding.ASCII.GetString(keyBuffer);
            return signs[key] as byte[];
        }

        public void Clear()
        {
            signs.Clear();
        }

        private byte[] ComputeHash(string s)
        {
            byte[] buffer=Encoding.ASCII.GetBytes(s.ToLower());
            System.Security.Cryptography.MD5CryptoServiceProvider md5=new System.Security.Cryptography.MD5CryptoServiceProvider();
            return md5.ComputeHash(buffer);

        }
    }

    /// <summary>
    /// Signs with the persisted RSA key in the CSP container named "meta" and verifies with the
    /// public half captured on the first signing in this process.
    /// </summary>
    public class RSACrypto
    {
        /// <summary>
        /// Becomes true on the first CreateSignature call, so the key parameters are exported only
        /// once per process.
        /// </summary>
        static bool instance=false;
        static System.Security.Cryptography.RSAParameters privateKey;
        static System.Security.Cryptography.RSAParameters publicKey;


        /// <summary>
        /// Hashes the buffer with SHA-256, then makes a PKCS#1 signature of that hash. Each call
        /// opens the same named container, so every signature comes from the same stored key pair.
        /// </summary>
        public static byte[] CreateSignature(byte[] buffer)
        {
            //1.计算散列值

            byte[] hashBuffer=new System.Security.Cryptography.SHA256Managed().ComputeHash(buffer);
            //2.分别创建签名和验签对
            System.Security.Cryptography.CspParameters csp=new System.Security.Cryptography.CspParameters();
            csp.KeyContainerName="meta";
            System.Security.Cryptography.RSACryptoServiceProvider rsaSign=new System.Security.Cryptography.RSACryptoServiceProvider( csp);
            System.Security.Cryptography.RSAPKCS1SignatureFormatter signer=new System.Security.Cryptography.RSAPKCS1SignatureFormatter(rsaSign);
            
            signer.SetHashAlgorithm( "SHA256" );
            if(!instance)
            {
                publicKey= rsaSign.ExportParameters(false);
                privateKey=rsaSign.ExportParameters(true);
                instance = true;
            }
            return signer.CreateSignature(hashBuffer);
        }

        /// <summary>
        /// Uses only the modulus and exponent saved in publicKey, so CreateSignature must have run
        /// earlier in this process. Returns true only when signedHashValue matches the SHA-256 hash
        /// of buffer under that key.
        /// </summary>
        public static bool VerifySignature(byte[] buffer, byte[] signedHashValue)
        {
            byte[] hashBuffer=new System.Security.Cryptography.SHA256Managed().ComputeHash(buffer);
            //2.创建签名验证对
            System.Security.Cryptography.RSACryptoServiceProvider rsaVerify=new System.Security.Cryptography.RSACryptoServiceProvider();
            System.Security.Cryptography.RSAParameters parameter=new System.Security.Cryptography.RSAParameters();
            parameter.Modulus = publicKey.Modulus;
            parameter.Exponent = publicKey.Exponent;
            rsaVerify.ImportParameters(parameter);
            System.Security.Cryptography.RSAPKCS1SignatureDeformatter verifier=new System.Security.Cryptography.RSAPKCS1SignatureDeformatter(rsaVerify);
            verifier.SetHashAlgorithm( "SHA256");
            return verifier.VerifySignature(hashBuffer,signedHashValue);

        }
    }

    
    public class FileWatcher
    {
        /// <summary>
        /// Milliseconds, used both as the timer's first delay and as its period.
        /// </summary>
        int interval = 1000;
        public event FileChangedEventHandler FileChanged;
        public event ErrorEventHandler Error;

        protected virtual void OnError(ErrorEventArgs e)
        {
            if (Error != null) Error(this, e);
        }

        /// <summary>
        /// Every watcher made by AddWatcher, kept so Start and Stop can switch them all together.
        /// </summary>
        List<FileSystemWatcher> watchers;
        /// <summary>
        /// Mirrors Start and Stop. New watchers copy it, and OnWatching throws away queued
        /// notifications while it is false.
        /// </summary>
        bool enableRaisingEvents;
        System.Threading.Timer watching;
        bool signature;

        public FileWatcher()
        {
            watchers = new List<FileSystemWatcher>();
            watching = new System.Threading.Timer(new System.Threading.TimerCallback(OnWatching), null, interval,interval);
        }

        public bool EnableRaisingEvents
        {
            get
            {
                return enableRaisingEvents;
            }
        }
        /// <summary>
        /// Timer callback. It pauses the timer, drains every queued notification older than 1000
        /// ms, and then restarts the timer, so two ticks never drain at the same time.
        /// </summary>
        private void OnWatching(Object state)
        {
            watching.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            // The loop ends only when HasNotifys is false. An exception from one notification goes
            // to Error, and the loop moves on to the next.
            while (true)
            {
                try
                {
                    NotifyEvent notify;
                    // Mono raises each file event on a thread of its own, so the queue is used under the lock.
                    lock (lockHelper)
                    {
                        if (!Queue.HasNotifys)
                            break;
                        notify = Queue.Dequeue();
                    }
                    if (notify == null)
                    { continue; }

                    // The dequeued notification is dropped here, not kept for after Start.
                    if (!enableRaisingEvents)
                    { continue; }

                    FileSystemEventArgs e = notify.FileSystemEventArgs;
                    // With no FileChanged handler attached, notifications are still dequeued but
                    // are neither checked nor signed.
                    if (this.FileChanged != null)
                    {
                        // Paths with no extension, such as most folder names, are passed over.
                        if (System.IO.Path.HasExtension(e.FullPath))
                        {
                            if (Notifys.CheckNotify(e.FullPath))
                            {
                                // Re-signing makes the stored signature follow the new content; a
                                // deleted file keeps its old entry.
                                if (Signature && e.ChangeType != WatcherChangeTypes.Deleted)
                                    FilesSignature.Instance().CreateSignature(e.FullPath);
                            }
                            else
                            {
                                // Builds one line per pending ChangeInfo file name for the log
                                // entry.
                                string s = "";
                                foreach (ChangeInfo info in Notifys)
                                { s += info.FileName + "\r\n"; }
                                Log.WriteErrorX(e.FullPath + "验证失败.\r\n" + s);
                                this.FileChanged(notify.AppFileSystemWatcher, e);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    OnError(new ErrorEventArgs(ex));
                }
            }
            watching.Change(interval, interval);
        }

        /// <summary>
        /// Uses app name "web", no filter and the default notify filter, and includes subfolders.
        /// </summary>
        public void AddWatcher(string path)
        {
            AddWatcher("web", path, "", 0, true);
        }

        public void AddWatcher(string appName, string path)
        {
            AddWatcher(appName, path, "", 0, true);
        }

        public void AddWatcher(string appName, string path, string filter)
        {
            AddWatcher(appName, path, filter, 0, true);
        }

        /// <summary>
        /// When Signature is on and the folder exists, its files (and those of subfolders if
        /// included) are signed before watching starts. FileSystemWatcher rejects a Path that is
        /// not an existing directory, so path must exist.
        /// </summary>
        public void AddWatcher(string appName, string path,string filter, NotifyFilters notify, bool includeSubdirectories)
        {
            if (System.IO.Directory.Exists(path))
            {
                if (Signature)
                {
                    DirectoryInfo di = new DirectoryInfo(path);
                    SetSign(di, includeSubdirectories);
                }
            }
            AppFileSystemWatcher watcher = new AppFileSystemWatcher();
            watcher.ID = appName;
            watcher.Path = path;
            if (!string.IsNullOrEmpty(filter))
                watcher.Filter = filter;
            watcher.IncludeSubdirectories = includeSubdirectories;
            // Zero leaves FileSystemWatcher's default NotifyFilter in place.
            if (notify != 0)
                watcher.NotifyFilter = notify;
            watcher.Changed += new FileSystemEventHandler(OnChanged);
            watcher.Created += new FileSystemEventHandler(OnChanged);
            watcher.Deleted += new FileSystemEventHandler(OnChanged);
            watcher.Renamed += new RenamedEventHandler(OnRenamed);
            // Copies the current state, so a watcher added after Start reports at once.
            watcher.EnableRaisingEvents = enableRaisingEvents;
            watchers.Add(watcher);
        }

        /// <summary>
        /// ChangeInfo list kept in MCache under "FileWatcher_Notifys". When the cache returns none,
        /// a new list is stored, so instances reading the same entry share one list.
        /// </summary>
        private ChangeInfoCollection Notifys
        {
            get
            {
                object cached=MCache.Get("FileWatcher_Notifys");
                ChangeInfoCollection notifys=cached as ChangeInfoCollection;
                if(notifys==null)
                {
                    notifys = new ChangeInfoCollection();
                    MCache.Max("FileWatcher_Notifys", notifys, System.Web.Caching.CacheItemPriority.NotRemovable);
                }
                    return notifys;
            }
        }
        /// <summary>
        /// Adds a pending ChangeInfo for the name; these names are what get logged when a check
        /// fails.
        /// </summary>
        public void ChangeFile(string fileName)
        {
            this.Notifys.Add(new ChangeInfo(fileName));
        }

        /// <summary>
        /// Signs every file in dir, then recurses into each subfolder when includeSubdirectories is
        /// true.
        /// </summary>
        private void SetSign(DirectoryInfo dir, bool includeSubdirectories)
        {
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                Meta.Watching.FilesSignature.Instance().CreateSignature(file.FullName);
            }

            if (includeSubdirectories)
            {
                DirectoryInfo[] dirs = dir.GetDirectories();
                foreach (DirectoryInfo subDir in dirs)
                {
                    SetSign(subDir, includeSubdirectories);
                }
            }
        }

        /// <summary>
        /// Static, so every FileWatcher locks on one object, matching the queue that all instances
        /// reach through the same cache key.
        /// </summary>
        static object lockHelper=new object();
        /// <summary>
        /// Same pattern as Notifys, under the key "FileWatcher_Queue".
        /// </summary>
        private NotifyQueue Queue
        {
            get{
                object cached=MCache.Get("FileWatcher_Queue");
                NotifyQueue queue=cached as NotifyQueue;

                if(queue==null)
                {
                    queue = new NotifyQueue();
                    MCache.Max("FileWatcher_Queue", queue, System.Web.Caching.CacheItemPriority.NotRemovable);
                }
                    return queue;
            }
        }
        
        
        public bool Signature
        {
            get { return signature; }
            set { signature = value; }
        }

        /// <summary>
        /// Turns on each registered watcher and the flag that lets OnWatching deliver
        /// notifications.
        /// </summary>
        public void Start()
        {
            foreach(FileSystemWatcher watcher in watchers)
            {
                watcher.EnableRaisingEvents=true;
            }
            this.enableRaisingEvents=true;
        }

        public void Stop()
        {
            foreach (FileSystemWatcher watcher in watchers)
            {
                watcher.EnableRaisingEvents = false;
            }
            this.enableRaisingEvents = false;
        }

        /// <summary>
        /// Renamed events arrive here, but nothing is queued, so a rename produces no notification.
        /// </summary>
        protected void OnRenamed(object sender, RenamedEventArgs e)
        {
        }

        protected void OnChanged(object sender, FileSystemEventArgs e)
        {
            // Mono's managed watcher names a file in a sub-folder by its full path, which FullPath would add
            // to the folder again.
            if (Path.IsPathRooted(e.Name))
                e = new FileSystemEventArgs(e.ChangeType, Path.GetDirectoryName(e.Name), Path.GetFileName(e.Name));
            // An event for a path already waiting in the queue is dropped (a Created one takes the place
            // of the queued event), so one file has at most one queued notification at a time.
            lock (lockHelper)
            {
                if (!Queue.InQueue(e))
                    Queue.Enqueue(new NotifyEvent(e,(AppFileSystemWatcher)sender));
            }
        }

        /// <summary>
        /// Reads the whole file into a buffer sized by its length at open time.
        /// </summary>
        private byte[] ReadFile(string fileName)
        {
            FileStream fs = File.OpenRead(fileName);
            byte[] buffer = new byte[fs.Length];
            fs.Read(buffer, 0, buffer.Length);
            fs.Close();
            return buffer;
        }
    }

    namespace ComponentModel
    {

        /// <summary>
        /// EnTime is set at enqueue and survives InQueue swapping Notify, so a replaced event still
        /// waits from when the path was first queued.
        /// </summary>
        class NotifyQueueItem
        {
            internal NotifyEvent Notify;
            internal readonly DateTime EnTime;

            public NotifyQueueItem(NotifyEvent ne)
            {
                Notify = ne;
                EnTime = DateTime.Now;
            }
        }

        /// <summary>
        /// FIFO of pending notifications with no locking of its own; FileWatcher calls it only
        /// inside lockHelper.
        /// </summary>
        public class NotifyQueue
        {

            Queue<NotifyQueueItem> _queue;

            private Queue<NotifyQueueItem> Queue
            {
                get
                {
                    if (_queue == null)
                    { _queue = new Queue<NotifyQueueItem>(); }
                    return _queue;
                }
            }

            /// <summary>
            /// 判断通知是否在队列中,确保不会重复处理
            /// </summary>
            public bool InQueue(FileSystemEventArgs fe)
            {
                try
                {
                    foreach (NotifyQueueItem queueItem in Queue)
                    {
                        // FullPath is compared with ==, which is case-sensitive, so paths
                        // differing only in case are queued separately.
                        if (queueItem.Notify.FileSystemEventArgs.FullPath == fe.FullPath)
                        {
                            // A new file's Changed can come before its Created, which tells what happened.
                            if (fe.ChangeType == WatcherChangeTypes.Created)
                                queueItem.Notify = new NotifyEvent(fe, queueItem.Notify.AppFileSystemWatcher);
                            return true;
                        }
                    }
                    return false;
                }
                catch
                {
                    // If the scan throws, the event is treated as new and queued.
                    return false;
                }
            }

            /// <summary>
            /// 判断通知的时间是否大于1000毫秒,每隔1000毫秒判断下队列中是否存在文件,避免同一操作过程产生多次事件
            /// </summary>
            public bool HasNotifys
            {
                get
                {
                    try
                    {
                        if (Queue.Count > 0)
                        {
                            NotifyQueueItem item = Queue.Peek();
                            // Only the front item is checked. An item queued at t=200 ms is 800 ms
                            // old at a tick at t=1000, so it is not due. At t=2000 it is 1800 ms
                            // old and is drained.
                            return item.EnTime.AddMilliseconds(1000) < DateTime.Now;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// Returns null on an empty queue; OnWatching skips a null result.
            /// </summary>
            public NotifyEvent Dequeue()
            {
                NotifyQueueItem item = null;
                if (Queue.Count > 0)
                {
                    item  = Queue.Dequeue();
                }
                if (item != null)
                {
                    return item.Notify;
                }
                else
                {
                    return null;
                }
            }

            public void Enqueue(NotifyEvent notify)
            {
                Queue.Enqueue(new NotifyQueueItem( notify));
            }
        }

        /// <summary>
        /// A pending change record holding the file name, the time it was made, and a fresh Guid as
        /// identity.
        /// </summary>
        public class ChangeInfo
        {
            DateTime begin;
            string fileName;
            Guid id;

            public DateTime NotifyTime
            {
                get { return this.begin; }
            }
            
            public string FileName
            {
                get{return fileName;}
            }

            public Guid ID
            {
                get { return id; }
            }

            public ChangeInfo(string file)
            {
                this.fileName =file;
                this.begin = DateTime.Now;
                this.id = Guid.NewGuid();
            }

            /// <summary>
            /// Case-insensitive name match, separate from Equals.
            /// </summary>
            public bool FileEquals(string fileName)
            {
                return fileName.ToLower() == this.FileName.ToLower();
            }

            /// <summary>
            /// Equality is by ID only, so two ChangeInfo objects for the same file are not equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                ChangeInfo notify = obj as ChangeInfo;
                return this.ID == notify.ID;
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// ID holds the app name given to AddWatcher, so FileChanged handlers can tell which
        /// registration reported.
        /// </summary>
        public class AppFileSystemWatcher : FileSystemWatcher
        {
            string id;
            public string ID
            {
                get { return id; }
                set { id = value; }
            }
        }

        /// <summary>
        /// Pairs the event args with the watcher that raised them, so the drain can pass that
        /// watcher as the FileChanged sender.
        /// </summary>
        public class NotifyEvent
        {
            AppFileSystemWatcher watcher;
            FileSystemEventArgs eventArgs;

            public AppFileSystemWatcher AppFileSystemWatcher
            {
                get
                {
                    return watcher;
                }
            }

            public FileSystemEventArgs FileSystemEventArgs
            {
                get
                {
                    return eventArgs;
                }
            }

            public NotifyEvent(FileSystemEventArgs e,AppFileSystemWatcher w)
            {
                watcher = w;
                eventArgs = e;
            }
        }
    }
}
