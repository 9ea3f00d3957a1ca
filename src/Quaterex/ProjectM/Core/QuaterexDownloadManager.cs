using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// Checks the data files against the download root and fetches what changed, and fetches the server list.
    /// At the root: MD5ForMD5List.txt (the MD5 of MD5List.txt); MD5List.txt (a line "version &lt;clientVersion&gt; &lt;seq&gt;",
    /// then a line "&lt;path&gt; &lt;md5&gt; &lt;size&gt;" per data file); ServerList.json. Fetched files go under the
    /// persistent data path, with the list they were checked against.
    /// </summary>
    public class QuaterexDownloadManager
    {
        public enum StateId
        {
            None,
            Inited,
            DownloadMD5ForMD5File,
            DownloadMD5ListFile,
            WaitForStartDownLoadDataFiles,
            DownLoadDataFiles,
            DataUpdateComplete,
            DownloadServerList,
            DownloadServerListOk,
        }

        public enum ErrCodeId
        {
            OK,
            DownloadFail,
            MD5Mismatch,
        }

        public class ServerListInfo
        {
            public string Announcement;
            public int RecommendServerId;
            public List<ServerListItem> ServerItemList = new List<ServerListItem>();
        }

        private class DataFileInfo
        {
            public string Path;
            public string MD5;
            public long Size;
        }

        public static readonly QuaterexDownloadManager Instance = new QuaterexDownloadManager();

        private const string MD5ListFile = "MD5List.txt";

        public StateId State { get; private set; }
        public ErrCodeId ErrCode { get; private set; }
        public long ByteWaitForDownload { get; private set; }
        public long ByteDownloaded { get; private set; }
        public long ByteDownloading { get; private set; }
        public ServerListInfo DownloadedServerListInfo { get; private set; }

        private string _rootUrl;
        private WWW _www;
        private int _wwwTicks;
        private string _md5OfMD5List;
        private string _md5List;
        private string _clientVersion;
        private int _clientVersionSeq;
        private readonly Dictionary<string, DataFileInfo> _fileList = new Dictionary<string, DataFileInfo>();
        private readonly Queue<DataFileInfo> _toDownload = new Queue<DataFileInfo>();
        private DataFileInfo _downloading;
        private float _downloadStartTime;

        /// <summary>Where the fetched and checked data files are kept.</summary>
        public string LocalRoot { get { return Path.Combine(Application.persistentDataPath, "Download"); } }

        /// <summary>Where the data files the game runs on stand: the copy kept by a check, else the data set shipped with the program.</summary>
        public string DataRoot { get; private set; }

        /// <summary>
        /// Reads the list of the data kept by an earlier check, else that of the data set shipped with the program, so
        /// that a start shows its version and one that skips the update runs on it.
        /// </summary>
        public void LoadKeptFileList()
        {
            DataRoot = File.Exists(Path.Combine(LocalRoot, MD5ListFile)) ? LocalRoot : GameClient.DataPath;
            ReadMD5List(File.ReadAllText(Path.Combine(DataRoot, MD5ListFile)));
        }

        public void Initlize(string rootUrl)
        {
            _rootUrl = rootUrl.EndsWith("/") ? rootUrl : rootUrl + "/";
            State = StateId.Inited;
            ErrCode = ErrCodeId.OK;
        }

        public void StartDownload()
        {
            Fetch("MD5ForMD5List.txt", StateId.DownloadMD5ForMD5File);
        }

        public void StartDownloadDataFiles()
        {
            State = StateId.DownLoadDataFiles;
            _downloadStartTime = Time.realtimeSinceStartup;
            NextDataFile();
        }

        public void StartDownloadServerList()
        {
            if (_rootUrl == null)
                Initlize(GameClient.instance.preferences.DownloadRootURL);
            Fetch("ServerList.json", StateId.DownloadServerList);
        }

        private void Fetch(string file, StateId state)
        {
            ErrCode = ErrCodeId.OK;
            State = state;
            _www = new WWW(_rootUrl + file);
            _wwwTicks = 0;
        }

        public void Tick()
        {
            if (_www == null)
                return;
            if (State == StateId.DownLoadDataFiles)
                ByteDownloading = (long)(_www.progress * _downloading.Size);
            // A fetch is read no sooner than its second tick, as one over the network would be, so that a
            // caller polling once a tick sees each state.
            if (!_www.isDone || ++_wwwTicks < 2)
                return;
            var www = _www;
            _www = null;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("QuaterexDownloadManager download fail " + www.url + " " + www.error);
                ErrCode = ErrCodeId.DownloadFail;
                return;
            }
            switch (State)
            {
                case StateId.DownloadMD5ForMD5File:
                    _md5OfMD5List = www.text.Trim();
                    Fetch(MD5ListFile, StateId.DownloadMD5ListFile);
                    break;
                case StateId.DownloadMD5ListFile:
                    if (string.Compare(MD5.getMd5String(www.bytes), _md5OfMD5List, true) != 0)
                    {
                        ErrCode = ErrCodeId.MD5Mismatch;
                        return;
                    }
                    _md5List = www.text;
                    ReadMD5List(_md5List);
                    QueueChangedFiles();
                    if (ByteWaitForDownload > 0)
                        State = StateId.WaitForStartDownLoadDataFiles;
                    else
                        Complete();
                    break;
                case StateId.DownLoadDataFiles:
                    if (string.Compare(MD5.getMd5String(www.bytes), _downloading.MD5, true) != 0)
                    {
                        ErrCode = ErrCodeId.MD5Mismatch;
                        return;
                    }
                    string localPath = Path.Combine(LocalRoot, _downloading.Path);
                    Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                    File.WriteAllBytes(localPath, www.bytes);
                    ByteDownloaded += _downloading.Size;
                    ByteDownloading = 0;
                    NextDataFile();
                    break;
                case StateId.DownloadServerList:
                    DownloadedServerListInfo = JsonConvert.DeserializeObject<ServerListInfo>(www.text);
                    State = StateId.DownloadServerListOk;
                    break;
            }
        }

        private void ReadMD5List(string text)
        {
            _fileList.Clear();
            foreach (var line in text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = line.Trim().Split(' ');
                if (parts[0] == "version")
                {
                    _clientVersion = parts[1];
                    _clientVersionSeq = int.Parse(parts[2]);
                    continue;
                }
                var info = new DataFileInfo { Path = parts[0], MD5 = parts[1], Size = long.Parse(parts[2]) };
                _fileList[info.Path] = info;
            }
        }

        private void QueueChangedFiles()
        {
            _toDownload.Clear();
            ByteWaitForDownload = 0;
            ByteDownloaded = 0;
            foreach (DataFileInfo info in _fileList.Values)
            {
                string localPath = Path.Combine(LocalRoot, info.Path);
                if (!File.Exists(localPath) || string.Compare(MD5.getMd5String(File.ReadAllBytes(localPath)), info.MD5, true) != 0)
                {
                    _toDownload.Enqueue(info);
                    ByteWaitForDownload += info.Size;
                }
            }
        }

        private void NextDataFile()
        {
            if (_toDownload.Count == 0)
            {
                Complete();
                return;
            }
            _downloading = _toDownload.Dequeue();
            _www = new WWW(_rootUrl + _downloading.Path);
            _wwwTicks = 0;
        }

        /// <summary>Keeps the list that the data now under the local root was checked against, and runs on that data.</summary>
        private void Complete()
        {
            Directory.CreateDirectory(LocalRoot);
            File.WriteAllText(Path.Combine(LocalRoot, MD5ListFile), _md5List);
            DataRoot = LocalRoot;
            State = StateId.DataUpdateComplete;
        }

        /// <summary>Bytes per second since the data files started downloading.</summary>
        public float GetDataFilesDownLoadSpeed()
        {
            float seconds = Time.realtimeSinceStartup - _downloadStartTime;
            return seconds > 0 ? (ByteDownloaded + ByteDownloading) / seconds : 0;
        }

        public string GetDownloadClientVersion()
        {
            return _clientVersion;
        }

        public int GetDownloadClientVersionSeq()
        {
            return _clientVersionSeq;
        }

        public string GetConfigFileMD5(string path)
        {
            DataFileInfo info;
            return _fileList.TryGetValue(path, out info) ? info.MD5 : null;
        }

        public ServerListItem GetServerListItem(int serverId)
        {
            if (DownloadedServerListInfo == null)
                return null;
            return DownloadedServerListInfo.ServerItemList.Find(item => item.ServerId == serverId);
        }

        public ServerListItem GetRecommendServerListItem()
        {
            return GetServerListItem(DownloadedServerListInfo == null ? 0 : DownloadedServerListInfo.RecommendServerId);
        }

        public string GetCommonServerListAnnouncement()
        {
            return DownloadedServerListInfo == null ? null : DownloadedServerListInfo.Announcement;
        }
    }
}
