// Stand-in for Outlook itself (the program behind Microsoft.Office.Interop.Outlook): an in-memory
// session with the default folders, mail and contact items, main windows (explorers) and item
// windows (inspectors). The objects raise the events Outlook raises: NewExplorer/NewInspector when a
// window opens, Activate/Close/SelectionChange/FolderSwitch on windows, and on items
// Open, PropertyChange (To/CC/BCC/Subject/... changes), BeforeCheckNames and Send.
// To/CC/BCC and Recipients are kept in step as in Outlook; "Name [TYPE:address]" resolves to a
// TYPE entry, "a@b" to an SMTP entry, a contact's full name to its e-mail address.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace OfficeStandIn
{
    public class OutlookApplication : Application
    {
        private readonly OutlookSession m_session;
        private readonly OutlookExplorers m_explorers = new OutlookExplorers();
        private readonly OutlookInspectors m_inspectors = new OutlookInspectors();
        private readonly List<object> m_zOrder = new List<object>();
        private readonly List<OutlookItem> m_items = new List<OutlookItem>();
        private readonly List<string> m_journal = new List<string>();

        public OutlookApplication()
        {
            Version = "14.0.0.7015";
            m_session = new OutlookSession(this);
        }

        public string Version { get; set; }
        public NameSpace Session { get { return m_session; } }
        public Explorers Explorers { get { return m_explorers; } }
        public Inspectors Inspectors { get { return m_inspectors; } }
        public Explorer ActiveExplorer() { return m_zOrder.OfType<Explorer>().FirstOrDefault(); }
        public Inspector ActiveInspector() { return m_zOrder.OfType<Inspector>().FirstOrDefault(); }
        /// <summary>The window in front: an explorer or an inspector.</summary>
        public object ActiveWindow() { return m_zOrder.FirstOrDefault(); }

        public object CreateItem(OlItemType ItemType)
        {
            OutlookItem item;
            switch (ItemType)
            {
                case OlItemType.olMailItem: item = new OutlookMailItem(this); break;
                case OlItemType.olContactItem: item = new OutlookContactItem(this); break;
                default: throw new COMException("Item type " + ItemType + " is not supported here.");
            }
            lock (m_items) { m_items.Add(item); }
            return item;
        }

        /// <summary>Closes every window.</summary>
        public void Quit()
        {
            foreach (Inspector i in m_inspectors.ToList()) i.Close(OlInspectorClose.olDiscard);
            foreach (Explorer e in m_explorers.ToList()) e.Close();
        }

        // ---- Outlook's side: what Outlook itself and its user do ----

        /// <summary>Raised after a window opened (Office loads its ribbon) and before it closes.</summary>
        public event Action<object> WindowOpened;
        public event Action<object> WindowClosed;

        public OutlookFolder GetFolder(OlDefaultFolders folder) { return (OutlookFolder)m_session.GetDefaultFolder(folder); }

        public IList<OutlookItem> AllItems { get { lock (m_items) { return m_items.ToList(); } } }

        public OutlookItem FindItem(int number) { return AllItems.FirstOrDefault(i => i.Number == number); }

        /// <summary>What Outlook did that is not an item's state: windows, sent mail, saved files, ribbon refreshes.</summary>
        public IList<string> TakeJournal()
        {
            lock (m_journal)
            {
                List<string> lines = m_journal.ToList();
                m_journal.Clear();
                return lines;
            }
        }

        public void Note(string line)
        {
            lock (m_journal) { m_journal.Add(line); }
        }

        /// <summary>Puts a received mail into the Inbox; a voice message carries the class
        /// IPM.NOTE.FFVOICE and a VoiceMessage.wav attachment.</summary>
        public OutlookMailItem ReceiveMail(string senderName, string senderAddress, string subject, string body, bool voice)
        {
            OutlookMailItem mail = (OutlookMailItem)CreateItem(OlItemType.olMailItem);
            mail.SenderName = senderName;
            mail.SenderEmailAddress = senderAddress;
            mail.Subject = subject;
            mail.Body = body;
            mail.BodyFormat = OlBodyFormat.olFormatPlain;
            if (voice)
            {
                mail.MessageClass = "IPM.NOTE.FFVOICE";
                ((OutlookAttachments)mail.Attachments).Add("VoiceMessage.wav", Wave(1));
            }
            mail.SetReceived(DateTime.Now);
            GetFolder(OlDefaultFolders.olFolderInbox).Add(mail);
            return mail;
        }

        /// <summary>A short silent PCM wave file (8 kHz, 16 bit, mono).</summary>
        public static byte[] Wave(int seconds)
        {
            int data = seconds * 8000 * 2;
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data); w.Write(new byte[data]);
            return ms.ToArray();
        }

        /// <summary>Opens a main window on the folder (Inbox if none).</summary>
        public OutlookExplorer OpenExplorer(MAPIFolder folder)
        {
            OutlookExplorer explorer = new OutlookExplorer(this, folder ?? m_session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            m_explorers.Add(explorer);
            Note("window opened: main window (" + explorer.CurrentFolder.Name + ")");
            m_explorers.RaiseNewExplorer(explorer);
            m_zOrder.Insert(0, explorer);
            if (WindowOpened != null) WindowOpened(explorer);
            explorer.RaiseActivate();
            return explorer;
        }

        /// <summary>Shows the item in its item window, opening one if none is open.</summary>
        internal void Display(OutlookItem item)
        {
            if (item.Inspector != null)
            {
                item.Inspector.Activate();
                return;
            }
            OutlookInspector inspector = new OutlookInspector(this, item);
            m_inspectors.Add(inspector);
            item.Inspector = inspector;
            Note("window opened: item window on #" + item.Number);
            m_inspectors.RaiseNewInspector(inspector);
            bool cancel = false;
            item.RaiseOpen(ref cancel);
            if (cancel)
            {
                m_inspectors.Remove(inspector);
                item.Inspector = null;
                Note("open cancelled: #" + item.Number);
                return;
            }
            m_zOrder.Insert(0, inspector);
            if (WindowOpened != null) WindowOpened(inspector);
            inspector.RaiseActivate();
        }

        internal void BringToFront(object window)
        {
            m_zOrder.Remove(window);
            m_zOrder.Insert(0, window);
        }

        internal void Closed(object window)
        {
            if (WindowClosed != null) WindowClosed(window);
            m_zOrder.Remove(window);
            if (window is OutlookExplorer) m_explorers.Remove((Explorer)window);
            else m_inspectors.Remove((Inspector)window);
            Note("window closed: " + ((window is OutlookExplorer) ? "main window" : "item window on #" + ((OutlookInspector)window).Item.Number));
        }

        /// <summary>Sending as Outlook does it: the item's Send event (can cancel),
        /// then the recipients must resolve; the mail moves to Sent Items and its window closes.</summary>
        internal void Send(OutlookMailItem mail)
        {
            bool cancel = false;
            mail.RaiseSend(ref cancel);
            if (cancel)
            {
                Note("send cancelled: #" + mail.Number);
                return;
            }
            if (mail.Recipients.Count == 0 || !mail.Recipients.ResolveAll())
                throw new COMException("Outlook does not recognize one or more names.");
            mail.SetSent(DateTime.Now);
            GetFolder(OlDefaultFolders.olFolderSentMail).Add(mail);
            Note("sent: #" + mail.Number);
            if (mail.Inspector != null) mail.Inspector.Close(OlInspectorClose.olDiscard);
        }
    }

    public class OutlookSession : NameSpace
    {
        private readonly OutlookApplication m_app;
        private readonly OutlookFolders m_stores = new OutlookFolders();
        private readonly Dictionary<OlDefaultFolders, OutlookFolder> m_defaults = new Dictionary<OlDefaultFolders, OutlookFolder>();

        internal OutlookSession(OutlookApplication app)
        {
            m_app = app;
            OutlookFolder root = new OutlookFolder(null, "Personal Folders", OlItemType.olMailItem);
            m_stores.Add(root);
            m_defaults[OlDefaultFolders.olFolderInbox] = root.AddFolder("Inbox", OlItemType.olMailItem);
            m_defaults[OlDefaultFolders.olFolderOutbox] = root.AddFolder("Outbox", OlItemType.olMailItem);
            m_defaults[OlDefaultFolders.olFolderSentMail] = root.AddFolder("Sent Items", OlItemType.olMailItem);
            m_defaults[OlDefaultFolders.olFolderDeletedItems] = root.AddFolder("Deleted Items", OlItemType.olMailItem);
            m_defaults[OlDefaultFolders.olFolderDrafts] = root.AddFolder("Drafts", OlItemType.olMailItem);
            m_defaults[OlDefaultFolders.olFolderContacts] = root.AddFolder("Contacts", OlItemType.olContactItem);
        }

        public Application Application { get { return m_app; } }
        public Folders Folders { get { return m_stores; } }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            OutlookFolder folder;
            if (!m_defaults.TryGetValue(FolderType, out folder))
                throw new COMException("The folder " + FolderType + " does not exist here.");
            return folder;
        }
    }

    public class OutlookFolder : MAPIFolder
    {
        private static int s_iNextId;
        private readonly OutlookFolder m_parent;
        private readonly OutlookFolders m_folders = new OutlookFolders();
        private readonly OutlookItems m_items = new OutlookItems();

        internal OutlookFolder(OutlookFolder parent, string name, OlItemType itemType)
        {
            m_parent = parent;
            Name = name;
            DefaultItemType = itemType;
            EntryID = "F" + (++s_iNextId).ToString("X8");
        }

        public string Name { get; private set; }
        public string EntryID { get; private set; }
        public OlItemType DefaultItemType { get; private set; }
        public string FullFolderPath { get { return (m_parent == null ? @"\\" : m_parent.FullFolderPath + @"\") + Name; } }
        public Folders Folders { get { return m_folders; } }
        public Items Items { get { return m_items; } }

        internal OutlookFolder AddFolder(string name, OlItemType itemType)
        {
            OutlookFolder folder = new OutlookFolder(this, name, itemType);
            m_folders.Add(folder);
            return folder;
        }

        /// <summary>Moves the item into this folder.</summary>
        public void Add(OutlookItem item)
        {
            if (item.Folder != null) item.Folder.m_items.Remove(item);
            item.Folder = this;
            m_items.Add(item);
        }
    }

    public class OutlookFolders : List<MAPIFolder>, Folders
    {
        public MAPIFolder this[object Index]
        {
            get { return Index is string ? this.First(f => f.Name == (string)Index) : base[Convert.ToInt32(Index) - 1]; }
        }
    }

    /// <summary>A folder's items; Find/FindNext take "[Field] = 'value'" terms joined by OR
    /// (case-insensitive, '' for a quote), as Outlook's restriction syntax does.</summary>
    public class OutlookItems : List<object>, Items
    {
        private static readonly Regex s_rxTerm = new Regex(@"\[(?<f>[^\]]+)\]\s*=\s*'(?<v>(?:[^']|'')*)'");
        private List<KeyValuePair<string, string>> m_lstTerms;
        private int m_iFindPos;

        public object Find(string Filter)
        {
            m_lstTerms = new List<KeyValuePair<string, string>>();
            foreach (Match m in s_rxTerm.Matches(Filter))
                m_lstTerms.Add(new KeyValuePair<string, string>(m.Groups["f"].Value, m.Groups["v"].Value.Replace("''", "'")));
            if (m_lstTerms.Count == 0)
                throw new COMException("Cannot parse condition " + Filter);
            m_iFindPos = 0;
            return FindNext();
        }

        public object FindNext()
        {
            while (m_lstTerms != null && m_iFindPos < Count)
            {
                object item = base[m_iFindPos++];
                foreach (KeyValuePair<string, string> term in m_lstTerms)
                {
                    System.Reflection.PropertyInfo p = item.GetType().GetProperty(term.Key);
                    object value = p == null ? null : p.GetValue(item, null);
                    if (value != null && string.Equals(value.ToString(), term.Value, StringComparison.OrdinalIgnoreCase))
                        return item;
                }
            }
            return null;
        }
    }

    public class OutlookSelection : List<object>, Selection
    {
        public object this[object Index] { get { return base[Convert.ToInt32(Index) - 1]; } }
    }

    public class OutlookExplorers : List<Explorer>, Explorers
    {
        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;
        internal void RaiseNewExplorer(Explorer e) { if (NewExplorer != null) NewExplorer(e); }
    }

    public class OutlookInspectors : List<Inspector>, Inspectors
    {
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;
        internal void RaiseNewInspector(Inspector i) { if (NewInspector != null) NewInspector(i); }
    }

    public class OutlookExplorer : Explorer
    {
        private readonly OutlookApplication m_app;
        private readonly OutlookSelection m_selection = new OutlookSelection();
        private readonly OfficeCommandBars m_bars = new OfficeCommandBars();
        private MAPIFolder m_folder;
        private ExplorerEvents_10_ActivateEventHandler m_evActivate;
        private ExplorerEvents_10_CloseEventHandler m_evClose;

        internal OutlookExplorer(OutlookApplication app, MAPIFolder folder)
        {
            m_app = app;
            m_folder = folder;
        }

        public Selection Selection { get { return m_selection; } }
        public CommandBars CommandBars { get { return m_bars; } }

        /// <summary>Switching the folder raises FolderSwitch; the selection is emptied (SelectionChange).</summary>
        public MAPIFolder CurrentFolder
        {
            get { return m_folder; }
            set
            {
                if (m_folder == value) return;
                m_folder = value;
                if (FolderSwitch != null) FolderSwitch();
                Select();
            }
        }

        /// <summary>Selects items of the current folder (the user clicking them).</summary>
        public void Select(params object[] items)
        {
            m_selection.Clear();
            m_selection.AddRange(items);
            m_app.Note("selection: " + string.Join(", ", items.OfType<OutlookItem>().Select(i => "#" + i.Number)));
            if (SelectionChange != null) SelectionChange();
        }

        public void Activate()
        {
            m_app.BringToFront(this);
            RaiseActivate();
        }

        public void Close()
        {
            if (m_evClose != null) m_evClose();
            m_app.Closed(this);
        }

        event ExplorerEvents_10_ActivateEventHandler ExplorerEvents_10_Event.Activate { add { m_evActivate += value; } remove { m_evActivate -= value; } }
        event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close { add { m_evClose += value; } remove { m_evClose -= value; } }
        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;

        internal void RaiseActivate() { if (m_evActivate != null) m_evActivate(); }
    }

    public class OutlookInspector : Inspector
    {
        private readonly OutlookApplication m_app;
        private readonly OfficeCommandBars m_bars = new OfficeCommandBars();
        private InspectorEvents_10_ActivateEventHandler m_evActivate;
        private InspectorEvents_10_CloseEventHandler m_evClose;

        internal OutlookInspector(OutlookApplication app, OutlookItem item)
        {
            m_app = app;
            Item = item;
        }

        public OutlookItem Item { get; private set; }
        public object CurrentItem { get { return Item; } }
        public CommandBars CommandBars { get { return m_bars; } }

        public void Activate()
        {
            m_app.BringToFront(this);
            RaiseActivate();
        }

        public void Close(OlInspectorClose SaveMode)
        {
            if (SaveMode == OlInspectorClose.olSave) Item.Save();
            if (m_evClose != null) m_evClose();
            Item.Inspector = null;
            m_app.Closed(this);
        }

        event InspectorEvents_10_ActivateEventHandler InspectorEvents_10_Event.Activate { add { m_evActivate += value; } remove { m_evActivate -= value; } }
        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close { add { m_evClose += value; } remove { m_evClose -= value; } }
        public event InspectorEvents_10_PageChangeEventHandler PageChange;

        internal void RaiseActivate() { if (m_evActivate != null) m_evActivate(); }
    }

    /// <summary>What mail and contact items share: number, folder, window, events.</summary>
    public abstract class OutlookItem : ItemEvents_10_Event
    {
        private static int s_iNextNumber;
        private ItemEvents_10_SendEventHandler m_evSend;
        protected readonly OutlookApplication m_app;
        private string m_sMessageClass;

        protected OutlookItem(OutlookApplication app, string messageClass)
        {
            m_app = app;
            m_sMessageClass = messageClass;
            Number = System.Threading.Interlocked.Increment(ref s_iNextNumber);
        }

        /// <summary>The number the host shows as #n.</summary>
        public int Number { get; private set; }
        public OutlookFolder Folder { get; internal set; }
        public OutlookInspector Inspector { get; internal set; }
        public Application Application { get { return m_app; } }
        public string MessageClass { get { return m_sMessageClass; } set { Set(ref m_sMessageClass, value, "MessageClass"); } }
        internal abstract OlDefaultFolders SaveFolder { get; }

        public void Display(object Modal) { m_app.Display(this); }

        public void Save()
        {
            if (Folder == null) m_app.GetFolder(SaveFolder).Add(this);
        }

        public event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_SendEventHandler ItemEvents_10_Event.Send { add { m_evSend += value; } remove { m_evSend -= value; } }
        public event ItemEvents_10_BeforeCheckNamesEventHandler BeforeCheckNames;
        public event ItemEvents_10_PropertyChangeEventHandler PropertyChange;

        internal void RaiseOpen(ref bool cancel) { if (Open != null) Open(ref cancel); }
        internal void RaiseSend(ref bool cancel) { if (m_evSend != null) m_evSend(ref cancel); }

        /// <summary>The user pressing Check Names: BeforeCheckNames (can cancel), then the names resolve.</summary>
        public bool CheckNames()
        {
            bool cancel = false;
            if (BeforeCheckNames != null) BeforeCheckNames(ref cancel);
            return cancel || !(this is OutlookMailItem) || ((OutlookMailItem)this).Recipients.ResolveAll();
        }

        internal void RaisePropertyChange(string name) { if (PropertyChange != null) PropertyChange(name); }

        protected void Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value)) return;
            field = value;
            RaisePropertyChange(name);
        }

        /// <summary>The item's state, as the host prints it.</summary>
        public abstract string Describe();

        protected string Where
        {
            get { return Folder == null ? "(not saved)" : "[" + Folder.Name + "]"; }
        }
    }

    public class OutlookMailItem : OutlookItem, MailItem
    {
        private readonly OutlookRecipients m_recipients;
        private readonly OutlookAttachments m_attachments;
        private readonly OutlookUserProperties m_userProperties = new OutlookUserProperties();
        private readonly OutlookPropertyAccessor m_propertyAccessor = new OutlookPropertyAccessor();
        private string m_sSubject = "";
        private string m_sBody = "";
        private OlBodyFormat m_bodyFormat = OlBodyFormat.olFormatHTML;
        private OlImportance m_importance = OlImportance.olImportanceNormal;
        private bool m_bUnRead;

        internal OutlookMailItem(OutlookApplication app) : base(app, "IPM.Note")
        {
            m_recipients = new OutlookRecipients(this);
            m_attachments = new OutlookAttachments(app);
        }

        public string Subject { get { return m_sSubject; } set { Set(ref m_sSubject, value ?? "", "Subject"); } }
        public string Body { get { return m_sBody; } set { Set(ref m_sBody, value ?? "", "Body"); } }
        public OlBodyFormat BodyFormat { get { return m_bodyFormat; } set { Set(ref m_bodyFormat, value, "BodyFormat"); } }
        public OlImportance Importance { get { return m_importance; } set { Set(ref m_importance, value, "Importance"); } }
        public bool UnRead { get { return m_bUnRead; } set { Set(ref m_bUnRead, value, "UnRead"); } }
        public string To { get { return m_recipients.Names(OlMailRecipientType.olTo); } set { m_recipients.Replace(OlMailRecipientType.olTo, value); } }
        public string CC { get { return m_recipients.Names(OlMailRecipientType.olCC); } set { m_recipients.Replace(OlMailRecipientType.olCC, value); } }
        public string BCC { get { return m_recipients.Names(OlMailRecipientType.olBCC); } set { m_recipients.Replace(OlMailRecipientType.olBCC, value); } }
        public Recipients Recipients { get { return m_recipients; } }
        public Attachments Attachments { get { return m_attachments; } }
        public UserProperties UserProperties { get { return m_userProperties; } }
        public PropertyAccessor PropertyAccessor { get { return m_propertyAccessor; } }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string SenderEmailType { get; set; }
        public bool Sent { get; private set; }
        public bool Submitted { get; private set; }
        public DateTime SentOn { get; private set; }
        internal override OlDefaultFolders SaveFolder { get { return OlDefaultFolders.olFolderDrafts; } }

        public void Send() { m_app.Send(this); }

        internal void SetReceived(DateTime when)
        {
            Sent = true;
            SentOn = when;
            m_bUnRead = true;
            if (SenderEmailType == null) SenderEmailType = "SMTP";
        }

        internal void SetSent(DateTime when)
        {
            Sent = true;
            SentOn = when;
        }

        public override string Describe()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("#{0} mail {1} {2} \"{3}\"", Number, Where, MessageClass, Subject);
            if (Sent) sb.Append(Folder != null && Folder.Name == "Inbox" ? " received from " + SenderName + " <" + SenderEmailAddress + ">" : " sent");
            if (m_bUnRead) sb.Append(" unread");
            if (Inspector != null) sb.Append(" (open)");
            sb.AppendFormat("\n    To: {0}  CC: {1}  BCC: {2}  format: {3}  importance: {4}", To, CC, BCC, BodyFormat, Importance);
            foreach (OutlookRecipient r in m_recipients.List)
                sb.AppendFormat("\n    recipient {0}: {1}", (OlMailRecipientType)r.Type, r.Describe());
            if (m_sBody.Length > 0) sb.Append("\n    body: " + (m_sBody.Length > 60 ? m_sBody.Substring(0, 60) + "..." : m_sBody).Replace("\r", "").Replace("\n", " / "));
            foreach (OutlookAttachment a in m_attachments) sb.AppendFormat("\n    attachment: {0} ({1} bytes)", a.DisplayName, a.Content.Length);
            foreach (OutlookUserProperty p in m_userProperties) sb.AppendFormat("\n    user property {0} ({1}) = {2}", p.Name, p.Type, p.Value);
            foreach (KeyValuePair<string, object> p in m_propertyAccessor.Values) sb.AppendFormat("\n    property {0} = {1}", p.Key, p.Value);
            return sb.ToString();
        }
    }

    public class OutlookContactItem : OutlookItem, ContactItem
    {
        internal OutlookContactItem(OutlookApplication app) : base(app, "IPM.Contact") { }

        public string FullName { get; set; }
        public string CompanyName { get; set; }
        public string Email1Address { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string PagerNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string OtherFaxNumber { get; set; }
        public string FirstName { get { string n = FullName ?? ""; int i = n.LastIndexOf(' '); return i < 0 ? "" : n.Substring(0, i); } }
        public string LastName { get { string n = FullName ?? ""; return n.Substring(n.LastIndexOf(' ') + 1); } }
        public string LastNameAndFirstName { get { return FirstName.Length == 0 ? LastName : LastName + ", " + FirstName; } }
        public string LastFirstSpaceOnly { get { return (LastName + " " + FirstName).Trim(); } }
        public string LastFirstAndSuffix { get { return LastNameAndFirstName; } }
        public string FullNameAndCompany { get { return string.IsNullOrEmpty(CompanyName) ? FullName : FullName + "\r\n" + CompanyName; } }
        public string LastFirstSpaceOnlyCompany { get { return string.IsNullOrEmpty(CompanyName) ? LastFirstSpaceOnly : LastFirstSpaceOnly + "\r\n" + CompanyName; } }
        internal override OlDefaultFolders SaveFolder { get { return OlDefaultFolders.olFolderContacts; } }

        public override string Describe()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("#{0} contact {1} \"{2}\"", Number, Where, FullName);
            if (Inspector != null) sb.Append(" (open)");
            foreach (string p in new[] { "Email1Address", "MobileTelephoneNumber", "PagerNumber", "RadioTelephoneNumber", "BusinessFaxNumber", "HomeFaxNumber", "OtherFaxNumber" })
            {
                object v = GetType().GetProperty(p).GetValue(this, null);
                if (v != null) sb.AppendFormat(" {0}={1}", p, v);
            }
            return sb.ToString();
        }
    }

    public class OutlookRecipients : Recipients
    {
        private readonly OutlookMailItem m_mail;
        internal readonly List<OutlookRecipient> List = new List<OutlookRecipient>();

        internal OutlookRecipients(OutlookMailItem mail) { m_mail = mail; }

        public int Count { get { return List.Count; } }
        public Recipient this[object Index] { get { return List[Convert.ToInt32(Index) - 1]; } }
        public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }

        public Recipient Add(string Name)
        {
            OutlookRecipient r = new OutlookRecipient(m_mail, Name, OlMailRecipientType.olTo);
            List.Add(r);
            m_mail.RaisePropertyChange("To");
            return r;
        }

        public bool ResolveAll()
        {
            bool all = true;
            foreach (OutlookRecipient r in List.ToList())
                all &= r.Resolve();
            return all;
        }

        internal string Names(OlMailRecipientType type)
        {
            return string.Join("; ", List.Where(r => r.Type == (int)type).Select(r => r.Name));
        }

        /// <summary>Setting To/CC/BCC: the entries (separated by ';') replace the recipients of that kind.</summary>
        internal void Replace(OlMailRecipientType type, string value)
        {
            if (Names(type) == (value ?? "").Trim()) return;
            List.RemoveAll(r => r.Type == (int)type);
            foreach (string part in (value ?? "").Split(';'))
                if (part.Trim().Length > 0)
                    List.Add(new OutlookRecipient(m_mail, part.Trim(), type));
            m_mail.RaisePropertyChange(type.ToString().Substring(2));
        }
    }

    public class OutlookRecipient : Recipient
    {
        private static readonly Regex s_rxTyped = new Regex(@"^(?<n>.*?)\s*\[(?<t>[^:\]]+):(?<a>[^\]]+)\]\s*$");
        private readonly OutlookMailItem m_mail;
        private readonly OutlookAddressEntry m_entry = new OutlookAddressEntry();

        internal OutlookRecipient(OutlookMailItem mail, string name, OlMailRecipientType type)
        {
            m_mail = mail;
            Name = name;
            Type = (int)type;
        }

        public string Name { get; private set; }
        public int Type { get; set; }
        public bool Resolved { get; private set; }
        public AddressEntry AddressEntry { get { return m_entry; } }
        /// <summary>Null until the name is resolved.</summary>
        public string Address { get { return Resolved ? m_entry.Address : null; } }

        public bool Resolve()
        {
            if (Resolved) return true;
            Match m = s_rxTyped.Match(Name);
            if (m.Success)
                Set(m.Groups["n"].Value.Length > 0 ? m.Groups["n"].Value : m.Groups["a"].Value, m.Groups["t"].Value.ToUpperInvariant(), m.Groups["a"].Value);
            else if (Name.Contains("@") && !Name.Contains(" "))
                Set(Name, "SMTP", Name);
            else
            {
                OutlookContactItem contact = ((OutlookApplication)m_mail.Application).GetFolder(OlDefaultFolders.olFolderContacts).Items
                    .OfType<OutlookContactItem>().FirstOrDefault(c => string.Equals(c.FullName, Name, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(c.Email1Address));
                if (contact == null) return false;
                Set(contact.FullName, "SMTP", contact.Email1Address);
            }
            return true;
        }

        private void Set(string name, string type, string address)
        {
            Name = name;
            m_entry.Name = name;
            m_entry.Type = type;
            m_entry.Address = address;
            Resolved = true;
        }

        internal string Describe()
        {
            return Resolved ? string.Format("{0} [{1}:{2}]", Name, m_entry.Type, m_entry.Address) : Name + " (unresolved)";
        }
    }

    public class OutlookAddressEntry : AddressEntry
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string Type { get; set; }
    }

    public class OutlookAttachments : List<OutlookAttachment>, Attachments
    {
        private readonly OutlookApplication m_app;
        internal OutlookAttachments(OutlookApplication app) { m_app = app; }

        /// <summary>Attaches a copy of the file (Source is its path).</summary>
        public Attachment Add(object Source, object Type, object Position, object DisplayName)
        {
            string path = OutlookAttachment.LocalPath((string)Source);
            OutlookAttachment a = Add(Path.GetFileName(path), File.ReadAllBytes(path));
            if (DisplayName is string) a.DisplayName = (string)DisplayName;
            return a;
        }

        public OutlookAttachment Add(string fileName, byte[] content)
        {
            OutlookAttachment a = new OutlookAttachment(m_app, fileName, content);
            Add(a);
            return a;
        }
    }

    public class OutlookAttachment : Attachment
    {
        private readonly OutlookApplication m_app;

        internal OutlookAttachment(OutlookApplication app, string fileName, byte[] content)
        {
            m_app = app;
            FileName = fileName;
            DisplayName = fileName;
            Content = content;
        }

        public string FileName { get; private set; }
        public string DisplayName { get; set; }
        public byte[] Content { get; private set; }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(LocalPath(Path), Content);
            m_app.Note("saved file: " + LocalPath(Path) + " (" + Content.Length + " bytes)");
        }

        /// <summary>Outlook takes Windows paths; here they name the same file with '/'.</summary>
        internal static string LocalPath(string path)
        {
            return System.IO.Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', '/');
        }
    }

    public class OutlookUserProperties : List<OutlookUserProperty>, UserProperties
    {
        public UserProperty Find(string Name, object Custom)
        {
            return this.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            UserProperty existing = Find(Name, true);
            if (existing != null) return existing;
            OutlookUserProperty p = new OutlookUserProperty(Name, Type);
            Add(p);
            return p;
        }
    }

    public class OutlookUserProperty : UserProperty
    {
        internal OutlookUserProperty(string name, OlUserPropertyType type)
        {
            Name = name;
            Type = type;
            Value = type == OlUserPropertyType.olYesNo ? (object)false : type == OlUserPropertyType.olText ? "" : (object)0;
        }

        public string Name { get; private set; }
        public OlUserPropertyType Type { get; private set; }
        public object Value { get; set; }
    }

    public class OutlookPropertyAccessor : PropertyAccessor
    {
        internal readonly SortedDictionary<string, object> Values = new SortedDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object GetProperty(string SchemaName)
        {
            object value;
            if (!Values.TryGetValue(SchemaName, out value))
                throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            return value;
        }

        public void SetProperty(string SchemaName, object Value) { Values[SchemaName] = Value; }
    }
}
