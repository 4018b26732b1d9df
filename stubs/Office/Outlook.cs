// Stand-in for the Outlook primary interop assembly (Microsoft.Office.Interop.Outlook): the
// interfaces, delegates and enums the add-ins use, shaped as in the PIA (a coclass interface joins
// the members interface and the events interface). The objects behind them are in OutlookModel.cs.
using System.Collections;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3, olJournalItem = 4, olNoteItem = 5, olPostItem = 6, olDistributionListItem = 7 }
    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderContacts = 10, olFolderDrafts = 16 }
    public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }
    public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }
    public enum OlUserPropertyType { olOutlookInternal = 0, olText = 1, olNumber = 3, olDateTime = 5, olYesNo = 6, olDuration = 7, olKeywords = 11, olPercent = 12, olCurrency = 14, olFormula = 18, olCombination = 19, olInteger = 20 }
    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }
    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }

    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void ExplorerEvents_10_ActivateEventHandler();
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
    public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
    public delegate void InspectorEvents_10_ActivateEventHandler();
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void InspectorEvents_10_PageChangeEventHandler(ref string ActivePageName);
    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_BeforeCheckNamesEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_PropertyChangeEventHandler(string Name);

    public interface _Application
    {
        NameSpace Session { get; }
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        object CreateItem(OlItemType ItemType);
        string Version { get; }
    }
    public interface Application : _Application { }

    public interface NameSpace
    {
        Application Application { get; }
        Folders Folders { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface MAPIFolder
    {
        string Name { get; }
        string EntryID { get; }
        string FullFolderPath { get; }
        OlItemType DefaultItemType { get; }
        Folders Folders { get; }
        Items Items { get; }
    }
    public interface Folders : IEnumerable
    {
        MAPIFolder this[object Index] { get; }
    }
    public interface Items : IEnumerable
    {
        object Find(string Filter);
        object FindNext();
    }
    public interface Selection : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface _Explorers : IEnumerable { }
    public interface ExplorersEvents_Event
    {
        event ExplorersEvents_NewExplorerEventHandler NewExplorer;
    }
    public interface Explorers : _Explorers, ExplorersEvents_Event { }

    public interface _Inspectors : IEnumerable { }
    public interface InspectorsEvents_Event
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }
    public interface Inspectors : _Inspectors, InspectorsEvents_Event { }

    public interface _Explorer
    {
        MAPIFolder CurrentFolder { get; set; }
        Selection Selection { get; }
        CommandBars CommandBars { get; }
        void Activate();
        void Close();
    }
    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_ActivateEventHandler Activate;
        event ExplorerEvents_10_CloseEventHandler Close;
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
    }
    public interface Explorer : _Explorer, ExplorerEvents_10_Event { }

    public interface _Inspector
    {
        object CurrentItem { get; }
        CommandBars CommandBars { get; }
        void Close(OlInspectorClose SaveMode);
    }
    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_ActivateEventHandler Activate;
        event InspectorEvents_10_CloseEventHandler Close;
        event InspectorEvents_10_PageChangeEventHandler PageChange;
    }
    public interface Inspector : _Inspector, InspectorEvents_10_Event { }

    /// <summary>The item events Outlook raises on mail and contact items.</summary>
    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_BeforeCheckNamesEventHandler BeforeCheckNames;
        event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
    }

    public interface _MailItem
    {
        string MessageClass { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        OlImportance Importance { get; set; }
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        UserProperties UserProperties { get; }
        PropertyAccessor PropertyAccessor { get; }
        string SenderName { get; }
        string SenderEmailAddress { get; }
        string SenderEmailType { get; }
        bool Sent { get; }
        bool Submitted { get; }
        System.DateTime SentOn { get; }
        bool UnRead { get; set; }
        void Display(object Modal);
        void Send();
        void Save();
    }
    public interface MailItem : _MailItem, ItemEvents_10_Event { }

    public interface _ContactItem
    {
        string FullName { get; set; }
        string FullNameAndCompany { get; }
        string LastNameAndFirstName { get; }
        string LastFirstSpaceOnly { get; }
        string LastFirstAndSuffix { get; }
        string LastFirstSpaceOnlyCompany { get; }
        string MobileTelephoneNumber { get; set; }
        string PagerNumber { get; set; }
        string RadioTelephoneNumber { get; set; }
        string BusinessFaxNumber { get; set; }
        string HomeFaxNumber { get; set; }
        string OtherFaxNumber { get; set; }
    }
    public interface ContactItem : _ContactItem, ItemEvents_10_Event { }

    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient this[object Index] { get; }
        Recipient Add(string Name);
        bool ResolveAll();
    }
    public interface Recipient
    {
        string Name { get; }
        string Address { get; }
        AddressEntry AddressEntry { get; }
        bool Resolved { get; }
        int Type { get; set; }
    }
    public interface AddressEntry
    {
        string Name { get; set; }
        string Address { get; set; }
        string Type { get; set; }
    }
    public interface ExchangeUser
    {
        string Name { get; }
        string MobileTelephoneNumber { get; }
    }

    public interface Attachments : IEnumerable
    {
        int Count { get; }
        Attachment Add(object Source, object Type, object Position, object DisplayName);
    }
    public interface Attachment
    {
        string FileName { get; }
        string DisplayName { get; set; }
        void SaveAsFile(string Path);
    }

    public interface UserProperties : IEnumerable
    {
        UserProperty Find(string Name, object Custom);
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat);
    }
    public interface UserProperty
    {
        object Value { get; set; }
    }
    public interface PropertyAccessor
    {
        object GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
    }

    public interface View { }
    public interface OutlookBarShortcut { }
    public interface Store { }
}
