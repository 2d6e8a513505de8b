/*
 * Keeps an in-memory log of storage events, saves it to PlayerPrefs-backed storage, and uploads it
 * to the server once an error is logged. Each On... hook first compares a fresh device-ID snapshot
 * with the last one. A change appends an IDItem, which opens a new session and lets "loaded" and
 * "saved" be logged once more. Init reloads earlier entries from numbered keys and DeInit writes
 * entries back. m_sendType tracks the most severe pending level; it is saved with the log and
 * reset after a successful upload.
 */
using System;
using System.Diagnostics;
using JsonFx.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StorageLogger : Singleton<StorageLogger>
{
    /// <summary>
    /// Order matters: AddMessage compares the integer values, so later members count as more
    /// severe, from None at 0 up to Error at 7.
    /// </summary>
    public enum MessageType
    {
        None = 0,
        InfoSave,
        InfoLoad,
        InfoCreate,
        InfoChange,
        InfoCommon,
        Warning,
        Error
    }

    /// <summary>
    /// Base entry holding a type and a creation time, turned into a Hashtable for JSON storage and
    /// for the server upload.
    /// </summary>
    public class LogItem
    {
        public LogItem()
        {
            Type = MessageType.None;
            m_dateTime = DateTime.Now;
        }

        public LogItem(MessageType type)
        {
            Type = type;
            m_dateTime = DateTime.Now;
        }

        /// <summary>
        /// Placeholder written into any field that could not be read back from stored JSON.
        /// </summary>
        protected static string sm_corrupted_string = "<corrupted>";

        protected DateTime m_dateTime;
        protected IDictionary m_ht = new Hashtable();

        /// <summary>
        /// Builds a fresh table on every call, so Serialize and GetHashtable reflect the current
        /// fields and Hashtable.Add never meets a key already present. Overrides call this first
        /// and then add their own keys.
        /// </summary>
        public virtual void MakeHashtable()
        {
            m_ht = new Hashtable();
            m_ht.Add("message_type", (int)Type);
            m_ht.Add("time", m_dateTime.ToString());
        }

        public Hashtable GetHashtable()
        {            
            MakeHashtable();
            return m_ht as Hashtable;
        }

        public string Serialize()
        {
            MakeHashtable();
            return JsonFxExtensions.ToJson(m_ht);
        }

        /// <summary>
        /// Replaces m_ht with the parsed table so overrides can read their keys from it after this
        /// call. A missing type becomes None, and a missing or unparseable time becomes
        /// DateTime.MinValue. If parsing throws, m_ht keeps its earlier contents and both values
        /// fall back the same way.
        /// </summary>
        public virtual void Deserialize(string data)
        {
            try
            {
                m_ht = JsonFxExtensions.DictionaryFromJson(data);
                int t = -1;
                if (m_ht.GetIntTry("message_type", ref t))
                    Type = (MessageType)t;
                else
                    Type = MessageType.None;

                string time = string.Empty;
                if (m_ht.GetStringTry("time", out time))
                {                    
                    if (!DateTime.TryParse(time, out m_dateTime))
                        m_dateTime = DateTime.MinValue;
                }
                else
                                        m_dateTime = DateTime.MinValue;
            }
            catch
            {
                Type = MessageType.None;
                m_dateTime = DateTime.MinValue;
            }
        }

        public MessageType Type { get; set; }
        public bool IsLoadedFromStorage { get; set; }
    }

    /// <summary>
    /// Snapshot of the OS, the build version and the device identifiers, logged as InfoChange;
    /// logging one opens a new session.
    /// </summary>
    public class IDItem : LogItem
    {
        public string m_os;
        public string m_buildVersion;
        public string m_uid;
        public string m_vendorID;
        public string m_advertisingID;
        public string m_androidID;
        public string m_deviceSerialNumber;
        
        /// <summary>
        /// Advertising and vendor IDs start empty and only get other values when read back by
        /// Deserialize.
        /// </summary>
        public IDItem() : base(MessageType.InfoChange)
        {
            m_os = InfoHelper.OperationSystem;
            m_buildVersion = InfoHelper.BundleVersion;
            m_uid = SecurityManager.GetDeviceUniqueIdentifier();
            m_androidID = SMInfoHelperAndroid.AndroidID;
            m_deviceSerialNumber = SMInfoHelperAndroid.DeviceSerialNumber;

            m_advertisingID = string.Empty;
            m_vendorID = string.Empty;
        }
        
        /// <summary>
        /// Compares all seven fields; any difference, including a new build version, counts as a
        /// new session in CheckAllIDs.
        /// </summary>
        public bool IsEquals(IDItem obj)
        {
            return  m_os == obj.m_os && 
                    m_buildVersion == obj.m_buildVersion &&
                    m_uid == obj.m_uid &&
                    m_advertisingID == obj.m_advertisingID &&
                    m_vendorID == obj.m_vendorID &&
                    m_androidID == obj.m_androidID &&
                    m_deviceSerialNumber == obj.m_deviceSerialNumber;
        }

        public override void MakeHashtable()
        {
            base.MakeHashtable();
            m_ht.Add("uid", m_uid);
            m_ht.Add("build_version", m_buildVersion);
            m_ht.Add("os", m_os);
            m_ht.Add("advertising_id", m_advertisingID);
            m_ht.Add("vendor_id", m_vendorID);
            m_ht.Add("android_id", m_androidID);
            m_ht.Add("device_serial_number", m_deviceSerialNumber);
        }

        /// <summary>
        /// Overwrites the values the constructor read from the device with the stored ones. Each
        /// missing key gets the corrupted marker, and every field gets it if reading throws.
        /// </summary>
        public override void Deserialize(string data)
        {
            base.Deserialize(data);
            try
            {
                if (!m_ht.GetStringTry("uid", out m_uid))
                    m_uid = sm_corrupted_string;
                if (!m_ht.GetStringTry("build_version", out m_buildVersion))
                    m_buildVersion = sm_corrupted_string;
                if (!m_ht.GetStringTry("os", out m_os))
                    m_os = sm_corrupted_string;
                if (!m_ht.GetStringTry("advertising_id", out m_advertisingID))
                    m_advertisingID = sm_corrupted_string;
                if (!m_ht.GetStringTry("vendor_id", out m_vendorID))
                    m_vendorID = sm_corrupted_string;
                if (!m_ht.GetStringTry("android_id", out m_androidID))
                    m_androidID = sm_corrupted_string;
                if (!m_ht.GetStringTry("device_serial_number", out m_deviceSerialNumber))
                    m_deviceSerialNumber = sm_corrupted_string;
            }
            catch
            {
                m_os = sm_corrupted_string;
                m_buildVersion = sm_corrupted_string;
                m_uid = sm_corrupted_string;
                m_vendorID = sm_corrupted_string;
                m_advertisingID = sm_corrupted_string;
                m_androidID = sm_corrupted_string;
                m_deviceSerialNumber = sm_corrupted_string;
            }
        }
    }

    public class MessageItem : LogItem
    {
        public string m_message;

        /// <summary>
        /// This constructor and the one-argument constructor go through the base default
        /// constructor, so their type is None.
        /// </summary>
        public MessageItem()
        {
            m_message = string.Empty;
        }

        public MessageItem(string msg)
        {
            m_message = msg;
        }

        public MessageItem(string msg, MessageType type) : base(type)
        {
            m_message = msg;
        }

        public override void MakeHashtable()
        {
            base.MakeHashtable();
            m_ht.Add("message", m_message);
        }

        /// <summary>
        /// Reads "message" from the table that the base call has just parsed.
        /// </summary>
        public override void Deserialize(string data)
        {
            base.Deserialize(data);
            try
            {
                if (!m_ht.GetStringTry("message", out m_message))
                    m_message = sm_corrupted_string; 
            }
            catch
            {
                m_message = sm_corrupted_string;
            }
        }
    }

    /// <summary>
    /// Holds entries loaded from storage, in stored order, along with entries added during this
    /// run; IsLoadedFromStorage tells them apart.
    /// </summary>
    List<LogItem> m_log = new List<LogItem>();

    IDItem m_currentIDs;

    int m_currentMessagesCount = -1;

    /// <summary>
    /// These flags make "Storage saved" and "Storage loaded" appear once per session;
    /// StartNewSession sets both back to true.
    /// </summary>
    bool m_isNeedLogSaving = true;
    bool m_isNeedLogLoading = true;

    /// <summary>
    /// Most severe level still waiting to be sent; it is saved under sm_last_sended_type, so it
    /// survives a restart.
    /// </summary>
    MessageType m_sendType = MessageType.InfoCommon;
 
    /// <summary>
    /// Entry i is stored under sm_message_type + i (its class name) and sm_message_key + i (its
    /// JSON), with the total under the count key.
    /// </summary>
    static string sm_message_count_key = "sm_logger_message_count";
    static string sm_message_key = "sm_logger_message_";
    static string sm_message_type = "sm_logger_message_type_";
    static string sm_last_sended_type = "sm_logger_last_sended_type";

    /// <summary>
    /// The Conditional attribute drops calls to this method unless DEBUG_STORAGE_LOGGER is defined.
    /// </summary>
    [Conditional("DEBUG_STORAGE_LOGGER")]
    void Log(string msg)
    {
    }

    IStorage GetStorage()
    {        
        // Each load and each save gets a new PlayerPrefsStorage instance.
        return new PlayerPrefsStorage(string.Empty);
    }

    public void OnStorageCreate()
    {        
        CheckAllIDs();
        AddMessage(new MessageItem("Storage created", MessageType.InfoCreate));
    }

    /// <summary>
    /// The ID check runs on every call, but the save message is added only once per session.
    /// </summary>
    public void OnStorageSave()
    {
        CheckAllIDs();
        if (m_isNeedLogSaving)
        {
            m_isNeedLogSaving = false;
            AddMessage(new MessageItem("Storage saved", MessageType.InfoSave));
        }


    }

    public void OnStorageLoad()
    {
        CheckAllIDs();
        if (m_isNeedLogLoading)
        {
            m_isNeedLogLoading = false;
            AddMessage(new MessageItem("Storage loaded", MessageType.InfoLoad));
        }
    }

    public void OnStorageWarning(string message)
    {
        CheckAllIDs();
        AddMessage(new MessageItem("Storage warning! Comment : " + message, MessageType.Warning));
    }

    public void OnStorageError(string msg, Exception ex)
    {
        CheckAllIDs();
        AddMessage(new MessageItem("Storage error! Msg: '" + msg + "'; Exception : " + ex.ToString(), MessageType.Error));
    }

    /// <summary>
    /// Raises m_sendType only when the new type is more severe, and an info type that
    /// EnumHelpers.IsInfo accepts is lowered to InfoCommon. With m_sendType at InfoCommon (5), a
    /// Warning (6) raises it without sending, while an Error (7) raises it and triggers an upload.
    /// Info types 1 to 4 never raise it from 5.
    /// </summary>
    void AddMessage(LogItem item)
    {        
        item.IsLoadedFromStorage = false;
        
        m_log.Add(item);

        if ((int)item.Type > (int)m_sendType)
        {
            m_sendType = item.Type;
            if (EnumHelpers.IsInfo(m_sendType))
                m_sendType = MessageType.InfoCommon;

            if ((int)m_sendType >= (int)MessageType.Error)
                TrySendToServer();
        }
    }

    /// <summary>
    /// Builds a new snapshot on every hook call, so a device or build change during a run is
    /// noticed at the next storage event.
    /// </summary>
    void CheckAllIDs()
    {
        IDItem temp = new IDItem();
            
        if (!temp.IsEquals(m_currentIDs))
            StartNewSession(temp);
    }

    /// <summary>
    /// The ID entry itself is logged, which marks where the session begins for
    /// GetCurrentSessionMessages.
    /// </summary>
    void StartNewSession(IDItem item)
    {
        m_currentIDs = item;
        AddMessage(m_currentIDs);
        m_isNeedLogLoading = true;
        m_isNeedLogSaving = true;
    }

    /// <summary>
    /// Loading here appends the stored entries to m_log; SaveNewMessages counts them to find where
    /// new entries start.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        LoadMessages();
    }

    /// <summary>
    /// Entries not yet saved are written when the singleton is torn down.
    /// </summary>
    protected override void DeInit()
    {
        base.DeInit();
        SaveNewMessages();
    }

    /// <summary>
    /// Restores the pending send level, then rebuilds each entry by its stored class name; an
    /// unknown or missing name becomes a plain LogItem. Next, the once-per-session flags are set
    /// from whether the current session already has load or save messages. Finally the last IDItem
    /// becomes the current IDs, and if there is none a new session is started.
    /// </summary>
    void LoadMessages()
    {
        IStorage storage = GetStorage();

        m_sendType = (MessageType)storage.GetInt(sm_last_sended_type, (int)MessageType.None);

        m_currentMessagesCount = storage.GetInt(sm_message_count_key, 0);
        for (int i = 0; i < m_currentMessagesCount; ++i)
        {
            string type = storage.GetString(sm_message_type + i, typeof(LogItem).Name);
            string data = storage.GetString(sm_message_key + i, string.Empty);

            LogItem message;

            if (type == typeof(MessageItem).Name)
                message = new MessageItem();
            else if (type == typeof(IDItem).Name)
                message = new IDItem();
            else
                message = new LogItem();

            message.Deserialize(data);


            message.IsLoadedFromStorage = true;
            m_log.Add(message);
        }

        // Example: a stored log of [IDItem, "Storage loaded"] gives a session that already holds
        // InfoLoad, so no second "loaded" message is logged until the IDs change.
        m_isNeedLogLoading = !GetCurrentSessionMessages().Exists(item => item.Type == MessageType.InfoLoad);
        m_isNeedLogSaving = !GetCurrentSessionMessages().Exists(item => item.Type == MessageType.InfoSave);

        m_currentIDs = m_log.FindLast(i => i is IDItem)as IDItem;
        if (m_currentIDs == null)
        {
            m_currentIDs = new IDItem();
            StartNewSession(m_currentIDs);
        }
    }

    /// <summary>
    /// Treats the loaded entries as the first slots and writes every slot from their count to the
    /// end. For example, 3 loaded and 2 new entries write slots 3 and 4 and store a count of 5.
    /// Written entries stay flagged as not loaded, so a later call rewrites them at the same
    /// indices.
    /// </summary>
    public void SaveNewMessages()
    {
        IStorage storage = GetStorage();

        int start = 0;
        if (m_log.Exists(item => item.IsLoadedFromStorage == true))
            start = m_log.FindAll(item => item.IsLoadedFromStorage == true).Count;

        List<LogItem> notSaved = m_log.FindAll(item => item.IsLoadedFromStorage == false);
        if (null != notSaved)
        {
            for (int i = start; i < m_log.Count; ++i)
                SaveMessage(storage, i, m_log[i]);
        }

        storage.SetInt(sm_message_count_key, m_log.Count);
        storage.SetInt(sm_last_sended_type, (int)m_sendType);

        storage.Save();
    }

    /// <summary>
    /// The class name is stored with each entry so LoadMessages can pick the right constructor. A
    /// plain LogItem is reported through Assert.Throw and, if execution continues, is stored under
    /// its own name.
    /// </summary>
    void SaveMessage(IStorage storage, int number, LogItem msg)
    {
        string typeName = string.Empty;

        if (msg is MessageItem)
        {
            typeName = typeof(MessageItem).Name;
        }
        else if (msg is IDItem)
        {
            typeName = typeof(IDItem).Name;
        }
        else
        {
            Assert.Throw("This Log item type is not implemented! " + msg.GetType().ToString());
            typeName = typeof(LogItem).Name;
        }

        storage.SetString(sm_message_type + number, typeName);
        storage.SetString(sm_message_key + number, msg.Serialize());
    }

    /// <summary>
    /// Returns the entries from the last IDItem to the end; for example, IDItems at indices 0 and 4
    /// in a log of 7 give indices 4 to 6. With no IDItem it returns m_log itself, not a copy.
    /// </summary>
    List<LogItem> GetCurrentSessionMessages()
    {
        List<LogItem> currentSession = new List<LogItem>();
        if (m_log.Exists(item => item is IDItem))
        {
            int start = m_log.FindLastIndex(item => item is IDItem);
            currentSession.AddRange(m_log.GetRange(start, m_log.Count - start));
            return currentSession;
        }
        else
        {
            return m_log;
        }
    }

    /// <summary>
    /// Public entry point for an upload; it does nothing while the level is None.
    /// </summary>
    public void TrySendToServer()
    {
        if ((int)m_sendType > (int)MessageType.None)
            SendToServer();
    }

    /// <summary>
    /// Sends every entry, loaded or new, together with the level and the current IDs; the reply
    /// arrives in OnSendToServer.
    /// </summary>
    void SendToServer()
    {
        ArrayList arr = new ArrayList();
        for (int i = 0; i < m_log.Count; ++i)
        {
            arr.Add(m_log[i].GetHashtable());
        }

        HTTPServer.Misc.SendStorageLog(m_sendType, arr, m_currentIDs, OnSendToServer);
    }

    /// <summary>
    /// Only a successful reply lowers the level to InfoCommon and saves, so after a failed upload
    /// the level stays pending for TrySendToServer or the next run.
    /// </summary>
    void OnSendToServer(HTTPServer.Error error)
    {
        if (error == HTTPServer.Error.None)
        {            
            m_sendType = MessageType.InfoCommon;
            SaveNewMessages();
        }
    }

    /// <summary>
    /// Also true for an empty log, since All holds when there are no items.
    /// </summary>
    public bool OnlyIDMessages()
    {
        return m_log.All(item => item is IDItem);
    }

    public void ShowAllLoadedLog()
    {
        ShowLog(m_log);
    }

    void ShowLog(List<LogItem> log)
    {
        if (null != log)
        {
            for (int i = 0; i < log.Count; ++i)
            {
                LogItem item = log[i];
            }
        }
    }
}
