using System;
using System.Collections.Generic;

namespace BrareMex.Client.OutlookAddin {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings {
        
        private static Settings defaultInstance = new Settings();
        
        private static bool bIs64Initialized = false;
        
        private static bool bIs64Bit = false;
        
        internal Settings() {
            this.SettingChanging += this.SettingChangingEventHandler;
            
            this.SettingsSaving += this.SettingsSavingEventHandler;
            
            this.SettingsLoaded += this.SettingsLoadedEventHandler;
            
            PropertyChanged += this.PropertyChangedEventHandler;
            
        }
        
        internal static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        internal string OutlookCaption {
            get {
                return System.Convert.ToString(this["OutlookCaption", "BrareMex Client"]);
            }
            set {
                this["OutlookCaption"] = value;
            }
        }
        
        internal bool ExplorerTbPositionWasSaved {
            get {
                return System.Convert.ToBoolean(this["ExplorerTbPositionWasSaved", false]);
            }
            set {
                this["ExplorerTbPositionWasSaved"] = value;
            }
        }
        
        internal int ExplorerTbRowIndex {
            get {
                return System.Convert.ToInt32(this["ExplorerTbRowIndex", 0]);
            }
            set {
                this["ExplorerTbRowIndex"] = value;
            }
        }
        
        internal int ExplorerTbWidth {
            get {
                return System.Convert.ToInt32(this["ExplorerTbWidth", 0]);
            }
            set {
                this["ExplorerTbWidth"] = value;
            }
        }
        
        internal int ExplorerTbLeft {
            get {
                return System.Convert.ToInt32(this["ExplorerTbLeft", 0]);
            }
            set {
                this["ExplorerTbLeft"] = value;
            }
        }
        
        internal int ExplorerTbTop {
            get {
                return System.Convert.ToInt32(this["ExplorerTbTop", 0]);
            }
            set {
                this["ExplorerTbTop"] = value;
            }
        }
        
        internal int ExplorerTbHeight {
            get {
                return System.Convert.ToInt32(this["ExplorerTbHeight", 0]);
            }
            set {
                this["ExplorerTbHeight"] = value;
            }
        }
        
        internal bool ExplorerTbVisible {
            get {
                return System.Convert.ToBoolean(this["ExplorerTbVisible", true]);
            }
            set {
                this["ExplorerTbVisible"] = value;
            }
        }
        
        internal bool FaxOptionsVisible {
            get {
                return System.Convert.ToBoolean(this["FaxOptionsVisible", true]);
            }
            set {
                this["FaxOptionsVisible"] = value;
            }
        }

        internal bool VoiceVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["VoiceVisible", true]);
            }
            set
            {
                this["VoiceVisible"] = value;
            }
        }

        internal bool FaxAddrExtVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["FaxAddrExtVisible", true]);
            }
            set
            {
                this["FaxAddrExtVisible"] = value;
            }
        }

        internal bool SmsAddrExtVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["SmsAddrExtVisible", true]);
            }
            set
            {
                this["SmsAddrExtVisible"] = value;
            }
        }

        internal bool GeneralSettingsVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["GeneralSettingsVisible", true]);
            }
            set
            {
                this["GeneralSettingsVisible"] = value;
            }
        }

        internal bool SettingsVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["SettingsVisible", true]);
            }
            set
            {
                this["SettingsVisible"] = value;
            }
        }
        internal Microsoft.Office.Core.MsoBarPosition ExplorerTbPosition {
            get {
                Microsoft.Office.Core.MsoBarPosition retval = Microsoft.Office.Core.MsoBarPosition.msoBarTop;
                switch(this["ExplorerTbPosition", "msoBarTop"].ToString())
                {
                    case "msoBarLeft":
                    case "0":
                        retval = Microsoft.Office.Core.MsoBarPosition.msoBarLeft;
                        break;
                    case "msoBarTop":
                    case "1":
                        retval = Microsoft.Office.Core.MsoBarPosition.msoBarTop;
                        break;
                    case "msoBarRight":
                    case "2":
                        retval = Microsoft.Office.Core.MsoBarPosition.msoBarRight;
                        break;
                    case "msoBarBottom":
                    case "3":
                        retval = Microsoft.Office.Core.MsoBarPosition.msoBarBottom;
                        break;
                    case "msoBarFloating":
                    case "4":
                        retval = Microsoft.Office.Core.MsoBarPosition.msoBarFloating;
                        break;
                    case "msoBarPopup":
                    case "5":
                        retval = Microsoft.Office.Core.MsoBarPosition.msoBarPopup;
                        break;
                    case "msoBarMenuBar":
                    case "6":
                        retval = Microsoft.Office.Core.MsoBarPosition.msoBarMenuBar;
                        break;
                    default:
                        break;
                }

            return retval; }
            set {
                this["ExplorerTbPosition"] = value;
            }
        }
        
        internal bool InspectorTbPositionWasSaved {
            get {
                return System.Convert.ToBoolean(this["InspectorTbPositionWasSaved", false]);
            }
            set {
                this["InspectorTbPositionWasSaved"] = value;
            }
        }
        
        internal int InspectorTbRowIndex {
            get {
                return System.Convert.ToInt32(this["InspectorTbRowIndex", 0]);
            }
            set {
                this["InspectorTbRowIndex"] = value;
            }
        }
        
        internal int InspectorTbWidth {
            get {
                return System.Convert.ToInt32(this["InspectorTbWidth", 0]);
            }
            set {
                this["InspectorTbWidth"] = value;
            }
        }
        
        internal int InspectorTbLeft {
            get {
                return System.Convert.ToInt32(this["InspectorTbLeft", 0]);
            }
            set {
                this["InspectorTbLeft"] = value;
            }
        }
        
        internal int InspectorTbTop {
            get {
                return System.Convert.ToInt32(this["InspectorTbTop", 0]);
            }
            set {
                this["InspectorTbTop"] = value;
            }
        }
        
        internal int InspectorTbHeight {
            get {
                return System.Convert.ToInt32(this["InspectorTbHeight", 0]);
            }
            set {
                this["InspectorTbHeight"] = value;
            }
        }
        
        internal Microsoft.Office.Core.MsoBarPosition InspectorTbPosition {
            get {
                object oStored = this["InspectorTbPosition", "msoBarTop"];
                if (oStored is Microsoft.Office.Core.MsoBarPosition)
                    return (Microsoft.Office.Core.MsoBarPosition)oStored;
                return (Microsoft.Office.Core.MsoBarPosition)Enum.Parse(typeof(Microsoft.Office.Core.MsoBarPosition), oStored.ToString());
            }
            set {
                this["InspectorTbPosition"] = value;
            }
        }
        
        internal bool SavePositions {
            get {
                return System.Convert.ToBoolean(this["SavePositions", true]);
            }
            set {
                this["SavePositions"] = value;
            }
        }
        
        internal int SettingsTop {
            get {
                return System.Convert.ToInt32(this["SettingsTop", 200]);
            }
            set {
                this["SettingsTop"] = value;
            }
        }
        
        internal bool HideBuiltInDialButtons {
            get {
                return System.Convert.ToBoolean(this["HideBuiltInDialButtons", false]);
            }
            set {
                this["HideBuiltInDialButtons"] = value;
            }
        }
        
        internal int SettingsLeft {
            get {
                return System.Convert.ToInt32(this["SettingsLeft", 200]);
            }
            set {
                this["SettingsLeft"] = value;
            }
        }

        internal int NumbersMaxLen
        {
            get {
                return System.Convert.ToInt32(this["NumbersMaxLen", 20]);
            }
            set {
                this["NumbersMaxLen"] = value;
            }
        }

        internal int NumbersMinLen
        {
            get
            {
                return System.Convert.ToInt32(this["NumbersMinLen", 6]);
            }
            set {
                this["NumbersMinLen"] = value;
            }
        }

        internal int OpenJournalMode
        {
            get
            {
                return System.Convert.ToInt32(this["OpenJournalMode", 0]);
            }
            set {
                this["OpenJournalMode"] = value;
            }
        }

        internal bool CreateJournalEntries
        {
            get
            {
                return System.Convert.ToBoolean(this["CreateJournalEntries", true]);
            }
            set {
                this["CreateJournalEntries"] = value;
            }
        }

        internal string VoicePrefix
        {
            get {
                return System.Convert.ToString(this["VoicePrefix", ""]);
            }
            set {
                this["VoicePrefix"] = value;
            }
        }
        
        internal int VoicePrefixCut {
            get {
                return System.Convert.ToInt32(this["VoicePrefixCut", 0]);
            }
            set {
                this["VoicePrefixCut"] = value;
            }
        }

        internal bool OpenJournalEntry {
            get {
                return System.Convert.ToBoolean(this["OpenJournalEntry", false]);
            }
            set {
                this["OpenJournalEntry"] = value;
            }
        }        

        internal bool OpenContacts {
            get {
                return System.Convert.ToBoolean(this["OpenContacts", false]);
            }
            set {
                this["OpenContacts"] = value;
            }
        }

        internal int OpenContactsMode {
            get {
                return System.Convert.ToInt32(this["OpenContactsMode", 0]);
            }
            set {
                this["OpenContactsMode"] = value;
            }
        }

        internal bool FindEmailInContactEnabled
        {
            get
            {
                return System.Convert.ToBoolean(this["FindEmailInContactEnabled", true]);
            }
            set
            {
                this["FindEmailInContactEnabled"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection FindEmailInContactColumns
        {
            get 
            {
                System.Collections.Specialized.StringCollection scDefaultColumns = new System.Collections.Specialized.StringCollection();
                scDefaultColumns.Add("Email1Address");
                scDefaultColumns.Add("Email2Address");
                scDefaultColumns.Add("Email3Address");
                scDefaultColumns.Add("Email1DisplayName");
                scDefaultColumns.Add("Email2DisplayName");
                scDefaultColumns.Add("Email3DisplayName");
                scDefaultColumns.Add("FullName");
                scDefaultColumns.Add("FirstName");
                scDefaultColumns.Add("LastName");
                scDefaultColumns.Add("LastNameAndFirstName");
                scDefaultColumns.Add("NickName");
                scDefaultColumns.Add("User1");
                scDefaultColumns.Add("User2");
                scDefaultColumns.Add("User3");
                scDefaultColumns.Add("User4");
                object oStored = this["FindEmailInContactColumns", scDefaultColumns];
                if (oStored is System.Collections.Specialized.StringCollection)
                    return (System.Collections.Specialized.StringCollection)oStored;
                else if (oStored is string)
                {
                    scDefaultColumns.AddRange(oStored.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultColumns;
                }
                else
                    return ((System.Collections.Specialized.StringCollection)(this["FindEmailInContactColumns", scDefaultColumns])); 
            }
            set
            {
                this["FindEmailInContactColumns"] = value;
            }
        }

        internal bool FindEmailInAddrBookEnabled
        {
            get
            {
                return System.Convert.ToBoolean(this["FindEmailInAddrBookEnabled", true]);
            }
            set
            {
                this["FindEmailInAddrBookEnabled"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection FindEmailInAddrBookColumns
        {
            get 
            {
                System.Collections.Specialized.StringCollection scDefaultColumns = new System.Collections.Specialized.StringCollection();
                scDefaultColumns.Add("Address");
                scDefaultColumns.Add("PrimarySmtpAddress");
                scDefaultColumns.Add("MobileTelephoneNumber");
                scDefaultColumns.Add("BusinessTelephoneNumber");
                scDefaultColumns.Add("Name");
                scDefaultColumns.Add("FirstName");
                scDefaultColumns.Add("LastName");
                object oStored = this["FindEmailInAddrBookColumns", scDefaultColumns];
                if (oStored is System.Collections.Specialized.StringCollection)
                    return (System.Collections.Specialized.StringCollection)oStored;
                else if (oStored is string)
                {
                    scDefaultColumns.AddRange(oStored.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultColumns;
                }
                else
                    return ((System.Collections.Specialized.StringCollection)(this["FindEmailInAddrBookColumns", scDefaultColumns])); 
            }
            set
            {
                this["FindEmailInAddrBookColumns"] = value;
            }
        }

        internal bool FindNumberInAddrBookEnabled
        {
            get
            {
                return System.Convert.ToBoolean(this["FindNumberInAddrBookEnabled", true]);
            }
            set
            {
                this["FindNumberInAddrBookEnabled"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection FindNumberInAddrBookColumns
        {
            get 
            {
                System.Collections.Specialized.StringCollection scDefaultColumns = new System.Collections.Specialized.StringCollection();
                scDefaultColumns.Add("MobileTelephoneNumber");
                scDefaultColumns.Add("BusinessTelephoneNumber");
                object oStored = this["FindNumberInAddrBookColumns", scDefaultColumns];
                if (oStored is System.Collections.Specialized.StringCollection)
                    return (System.Collections.Specialized.StringCollection)oStored;
                else if (oStored is string)
                {
                    scDefaultColumns.AddRange(oStored.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultColumns;
                }
                else
                    return ((System.Collections.Specialized.StringCollection)(this["FindNumberInAddrBookColumns", scDefaultColumns]));
            }
            set
            {
                this["FindNumberInAddrBookColumns"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection FindEmailInAddrBookDefaultColumns {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultColumns = new System.Collections.Specialized.StringCollection();
                scDefaultColumns.Add("Address");
                scDefaultColumns.Add("PrimarySmtpAddress");
                scDefaultColumns.Add("MobileTelephoneNumber");
                scDefaultColumns.Add("BusinessTelephoneNumber");
                scDefaultColumns.Add("Name");
                scDefaultColumns.Add("FirstName");
                scDefaultColumns.Add("LastName");
                return scDefaultColumns;
            }
        }

        internal System.Collections.Specialized.StringCollection FindNumberInAddrBookDefaultColumns {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultColumns = new System.Collections.Specialized.StringCollection();
                scDefaultColumns.Add("MobileTelephoneNumber");
                scDefaultColumns.Add("BusinessTelephoneNumber");
                return scDefaultColumns;
            }
        }

        internal bool UseSimpleNumberComparison
        {
            get
            {
                return System.Convert.ToBoolean(this["UseSimpleNumberComparison", true]);
            }
            set
            {
                this["UseSimpleNumberComparison"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection FindEmailContactFolders
        {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultFolders = new System.Collections.Specialized.StringCollection();
                object oStored = this["FindEmailContactFolders", scDefaultFolders];
                if (oStored is System.Collections.Specialized.StringCollection)
                    return (System.Collections.Specialized.StringCollection)oStored;
                else if (oStored is string)
                {
                    scDefaultFolders.AddRange(oStored.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultFolders;
                }
                else
                    return ((System.Collections.Specialized.StringCollection)(this["FindEmailContactFolders", scDefaultFolders]));
            }
            set
            {
                this["FindEmailContactFolders"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection FindNumberContactFolders
        {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultFolders = new System.Collections.Specialized.StringCollection();
                object oStored = this["FindNumberContactFolders", scDefaultFolders];
                if (oStored is System.Collections.Specialized.StringCollection)
                    return (System.Collections.Specialized.StringCollection)oStored;
                else if (oStored is string)
                {
                    scDefaultFolders.AddRange(oStored.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultFolders;
                }
                else
                    return ((System.Collections.Specialized.StringCollection)(this["FindNumberContactFolders", scDefaultFolders]));
            }
            set
            {
                this["FindNumberContactFolders"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection NumberCacheContactFolders
        {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultFolders = new System.Collections.Specialized.StringCollection();
                object oStored = this["NumberCacheContactFolders", scDefaultFolders];
                if (oStored is System.Collections.Specialized.StringCollection)
                    return (System.Collections.Specialized.StringCollection)oStored;
                else if (oStored is string)
                {
                    scDefaultFolders.AddRange(oStored.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultFolders;
                }
                else
                    return ((System.Collections.Specialized.StringCollection)(this["NumberCacheContactFolders", scDefaultFolders]));
            }
            set
            {
                this["NumberCacheContactFolders"] = value;
            }
        }
        
        internal string VoxNumber {
            get {
                return System.Convert.ToString(this["VoxNumber", ""]);
            }
            set {
                this["VoxNumber"] = value;
            }
        }
        
        internal string VoxToMyPhone {
            get {
                return System.Convert.ToString(this["VoxToMyPhone", ""]);
            }
            set {
                this["VoxToMyPhone"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection VoxAllowed
        {
            get 
            {
                System.Collections.Specialized.StringCollection scDefaultNumbers = new System.Collections.Specialized.StringCollection();
                object oStored = this["VoxAllowed", scDefaultNumbers];
                if (oStored is System.Collections.Specialized.StringCollection)
                    return (System.Collections.Specialized.StringCollection)oStored;
                else if (oStored is string)
                {
                    scDefaultNumbers.AddRange((oStored as string).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultNumbers;
                }
                else
                    return ((System.Collections.Specialized.StringCollection)(this["VoxAllowed", scDefaultNumbers])); 
            }
            set
            {
                this["VoxAllowed"] = value;
            }
        }
        
        internal string VoxLanguage {
            get {
                return System.Convert.ToString(this["VoxLanguage", ""]);
            }
            set {
                this["VoxLanguage"] = value;
            }
        }
        
        internal string VoxProject {
            get {
                return System.Convert.ToString(this["VoxProject", ""]);
            }
            set {
                this["VoxProject"] = value;
            }
        }
        
        internal string VoxPin {
            get {
                return System.Convert.ToString(this["VoxPin", ""]);
            }
            set {
                this["VoxPin"] = value;
            }
        }
        
        internal string VoxEnableCalendarReporting {
            get {
                return System.Convert.ToString(this["VoxEnableCalendarReporting", ""]);
            }
            set {
                this["VoxEnableCalendarReporting"] = value;
            }
        }

        internal string VoxMwiMode
        {
            get
            {
                return System.Convert.ToString(this["VoxMwiMode", ""]);
            }
            set
            {
                this["VoxMwiMode"] = value;
            }
        }

        internal string VoxToMyPhoneMsn {
            get {
                return System.Convert.ToString(this["VoxToMyPhoneMsn", ""]);
            }
            set {
                this["VoxToMyPhoneMsn"] = value;
            }
        }
        
        internal string VoxMwi {
            get {
                return System.Convert.ToString(this["VoxMwi", ""]);
            }
            set {
                this["VoxMwi"] = value;
            }
        }
        
        internal string FmsrvServer {
            get {
                return System.Convert.ToString(this["FmsrvServer", ""]);
            }
            set {
                this["FmsrvServer"] = value;
            }
        }
        
        internal string FmsrvPort {
            get {
                return System.Convert.ToString(this["FmsrvPort", ""]);
            }
            set {
                this["FmsrvPort"] = value;
            }
        }
        
        internal string FmsrvCfgSet {
            get {
                return System.Convert.ToString(this["FmsrvCfgSet", ""]);
            }
            set {
                this["FmsrvCfgSet"] = value;
            }
        }
        
        internal string FmsrvInfoComp {
            get {
                return System.Convert.ToString(this["FmsrvInfoComp", ""]);
            }
            set {
                this["FmsrvInfoComp"] = value;
            }
        }
        
        internal string FmsrvVoiceGwComp {
            get {
                return System.Convert.ToString(this["FmsrvVoiceGwComp", ""]);
            }
            set {
                this["FmsrvVoiceGwComp"] = value;
            }
        }
        
        internal string FmsrvVoiceComp {
            get {
                return System.Convert.ToString(this["FmsrvVoiceComp", ""]);
            }
            set {
                this["FmsrvVoiceComp"] = value;
            }
        }
        
        internal string VoxPhoneNumber {
            get {
                return System.Convert.ToString(this["VoxPhoneNumber", ""]);
            }
            set {
                this["VoxPhoneNumber"] = value;
            }
        }
        
        internal string FaxNumber {
            get {
                return System.Convert.ToString(this["FaxNumber", ""]);
            }
            set {
                this["FaxNumber"] = value;
            }
        }
        
        internal bool FaxPreviewBeforeSend {
            get {
                return System.Convert.ToBoolean(this["FaxPreviewBeforeSend", false]);
            }
            set {
                this["FaxPreviewBeforeSend"] = value;
            }
        }
        
        internal string SmsNumber {
            get {
                return System.Convert.ToString(this["SmsNumber", ""]);
            }
            set {
                this["SmsNumber"] = value;
            }
        }
        
        internal int SmsMaxParts {
            get {
                return System.Convert.ToInt32(this["SmsMaxParts", "1"]);
            }
            set {
                this["SmsMaxParts"] = value;
            }
        }
        
        internal string UserId {
            get {
                return System.Convert.ToString(this["UserId", ""]);
            }
            set {
                this["UserId"] = value;
            }
        }
        
        internal static bool Is64Bit {
            get {
                if (!bIs64Initialized)
                {
                    bIs64Initialized = true;
                    if (System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr)) == 4)
                        bIs64Bit = false;
                    else if (System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr)) == 8)
                        bIs64Bit = true;
                }
                return bIs64Bit;
            }
        }

        private const string sHkcuKeyClientOutlAddin = "Software\\Priroza\\fomclient\\outlook\\addin";
        private const string sHklmKeyClientOutlAddin = "Software\\Priroza\\fomclient\\outlook\\addin";
        private const string sHklmKeyWow64ClientOutlAddin = "Software\\Wow6432Node\\Priroza\\fomclient\\outlook\\addin";
        private const string sHkcuKeyClientProgram    = "HKEY_CURRENT_USER\\Software\\Priroza\\fomclient\\program";
        private const string sHkcuKeyClient           = "HKEY_CURRENT_USER\\Software\\Priroza\\fomclient";
        private const string sHkcuAddrExt             = "Software\\Priroza\\AddrExt";
        private const string sHkcuFaxclient           = "Software\\Priroza\\FaxClient";
        private string sHklmKeyClientProgram = "HKEY_LOCAL_MACHINE\\Software\\Priroza\\fomclient\\program";
        private string sHklmKeyClient = "HKEY_LOCAL_MACHINE\\Software\\Priroza\\fomclient";
        private string sHklmAddrExt = "Software\\Priroza\\AddrExt";
        private string sHklmFaxclient = "Software\\Priroza\\FaxClient";

        private System.Collections.Generic.Dictionary<string, object> m_dicSettings = new System.Collections.Generic.Dictionary<string,object>();

        internal delegate void SettingChangingDelegate(object sender, System.Configuration.SettingChangingEventArgs e);

        private SettingChangingDelegate m_SettingChanging;

        internal event SettingChangingDelegate SettingChanging {
            add {
                SettingChangingDelegate eventHandler = m_SettingChanging;
                SettingChangingDelegate eventHandler1;
                do
                {
                    eventHandler1 = eventHandler;
                    SettingChangingDelegate settingChangingDelegate = (SettingChangingDelegate)Delegate.Combine(eventHandler1, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<SettingChangingDelegate>(ref m_SettingChanging, settingChangingDelegate, eventHandler1);
                }
                while ((object)eventHandler != (object)eventHandler1);
            }
            remove {
                SettingChangingDelegate eventHandler = m_SettingChanging;
                SettingChangingDelegate eventHandler1;
                do
                {
                    eventHandler1 = eventHandler;
                    SettingChangingDelegate settingChangingDelegate = (SettingChangingDelegate)Delegate.Remove(eventHandler1, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<SettingChangingDelegate>(ref m_SettingChanging, settingChangingDelegate, eventHandler1);
                }
                while ((object)eventHandler != (object)eventHandler1);
            }
        }

        private SettingsSavingDelegate m_SettingsSaving;

        internal delegate void SettingsSavingDelegate(object sender, System.ComponentModel.CancelEventArgs e);

        internal event SettingsSavingDelegate SettingsSaving {
            add {
                SettingsSavingDelegate eventHandler = m_SettingsSaving;
                SettingsSavingDelegate eventHandler1;
                do
                {
                    eventHandler1 = eventHandler;
                    SettingsSavingDelegate settingsSavingDelegate = (SettingsSavingDelegate)Delegate.Combine(eventHandler1, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<SettingsSavingDelegate>(ref m_SettingsSaving, settingsSavingDelegate, eventHandler1);
                }
                while ((object)eventHandler != (object)eventHandler1);
            }
            remove {
                SettingsSavingDelegate eventHandler = m_SettingsSaving;
                SettingsSavingDelegate eventHandler1;
                do
                {
                    eventHandler1 = eventHandler;
                    SettingsSavingDelegate settingsSavingDelegate = (SettingsSavingDelegate)Delegate.Remove(eventHandler1, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<SettingsSavingDelegate>(ref m_SettingsSaving, settingsSavingDelegate, eventHandler1);
                }
                while ((object)eventHandler != (object)eventHandler1);
            }
        }

        private SettingsLoadedDelegate m_SettingsLoaded;

        internal delegate void SettingsLoadedDelegate(object sender, System.Configuration.SettingsLoadedEventArgs e);

        internal event SettingsLoadedDelegate SettingsLoaded {
            add {
                SettingsLoadedDelegate eventHandler = m_SettingsLoaded;
                SettingsLoadedDelegate eventHandler1;
                do
                {
                    eventHandler1 = eventHandler;
                    SettingsLoadedDelegate settingsLoadedDelegate = (SettingsLoadedDelegate)Delegate.Combine(eventHandler1, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<SettingsLoadedDelegate>(ref m_SettingsLoaded, settingsLoadedDelegate, eventHandler1);
                }
                while ((object)eventHandler != (object)eventHandler1);
            }
            remove {
                SettingsLoadedDelegate eventHandler = m_SettingsLoaded;
                SettingsLoadedDelegate eventHandler1;
                do
                {
                    eventHandler1 = eventHandler;
                    SettingsLoadedDelegate settingsLoadedDelegate = (SettingsLoadedDelegate)Delegate.Remove(eventHandler1, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<SettingsLoadedDelegate>(ref m_SettingsLoaded, settingsLoadedDelegate, eventHandler1);
                }
                while ((object)eventHandler != (object)eventHandler1);
            }
        }

        private PropertyChangedDelegate m_PropertyChanged;

        internal delegate void PropertyChangedDelegate(object sender, System.ComponentModel.PropertyChangedEventArgs e);

        internal event PropertyChangedDelegate PropertyChanged {
            add {
                PropertyChangedDelegate eventHandler = m_PropertyChanged;
                PropertyChangedDelegate eventHandler1;
                do
                {
                    eventHandler1 = eventHandler;
                    PropertyChangedDelegate propertyChangedDelegate = (PropertyChangedDelegate)Delegate.Combine(eventHandler1, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedDelegate>(ref m_PropertyChanged, propertyChangedDelegate, eventHandler1);
                }
                while ((object)eventHandler != (object)eventHandler1);
            }
            remove {
                PropertyChangedDelegate eventHandler = m_PropertyChanged;
                PropertyChangedDelegate eventHandler1;
                do
                {
                    eventHandler1 = eventHandler;
                    PropertyChangedDelegate propertyChangedDelegate = (PropertyChangedDelegate)Delegate.Remove(eventHandler1, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedDelegate>(ref m_PropertyChanged, propertyChangedDelegate, eventHandler1);
                }
                while ((object)eventHandler != (object)eventHandler1);
            }
        }

        internal void Reload()
        {
            Load();
        }

        private object LoadSimple(string sRegKeyName, object defaultvalue)
        {
            if (string.IsNullOrEmpty(sRegKeyName))
                return defaultvalue;
            object o = null;
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sHkcuKeyClientOutlAddin);
                if (key != null)
                {
                    o = key.GetValue(sRegKeyName);
                    if (defaultvalue is Boolean && o != null)
                    {
                        if (o.ToString().CompareTo("0") == 0)
                            return false;
                        else if (o.ToString().CompareTo("1") == 0)
                            return true;
                        else
                            return defaultvalue;
                    }
                    if (o != null)
                        return o;
                }
                if (key == null || o == null)
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sHklmKeyClientOutlAddin);                
                if (key != null)
                {
                    o = key.GetValue(sRegKeyName, defaultvalue);
                    if (defaultvalue is Boolean)
                    {
                        if (o != null)
                        {
                            if (o.ToString().CompareTo("0") == 0)
                                return false;
                            else if (o.ToString().CompareTo("1") == 0)
                                return true;
                            else
                                return defaultvalue;
                        }
                    }
                    else
                        return o;
                }
                else if (key == null || o == null)
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sHklmKeyWow64ClientOutlAddin);
                if (key != null)
                {
                    o = key.GetValue(sRegKeyName, defaultvalue);
                    if (defaultvalue is Boolean)
                    {
                        if (o != null)
                        {
                            if (o.ToString().CompareTo("0") == 0)
                                return false;
                            else if (o.ToString().CompareTo("1") == 0)
                                return true;
                            else
                                return defaultvalue;
                        }
                    }
                    else
                        return o;
                }
                else if (key == null || o == null)
                    return defaultvalue;
            }
            catch (Exception exp)
            {
                if (OMClientAddin_Globals.g_log != null)
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "LoadSimple(" + sRegKeyName + "):\n" + exp.Message + "\n" + exp.InnerException + "\n" + exp.StackTrace + "\n" + exp.Source);
            }
            return defaultvalue;
        }

        internal void Load()
        {
            if (OMClientAddin_Globals.g_log != null)
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, "Load Settings - Start");
            object o = null;
            m_bLoading = true;
            try
            {
                try
                {
                    if (string.IsNullOrEmpty(FmsrvServer))
                    {
                        o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "fmsname", null);
                        if (o == null)
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsname", null);
                        else if (string.IsNullOrEmpty(o.ToString()))
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsname", null);
                        if (o != null)
                            FmsrvServer = o.ToString();
                    }
                    if (string.IsNullOrEmpty(FmsrvPort))
                    {
                        o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "fmsport", "3216");
                        if (o == null)
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsport", "3216");
                        else if (string.IsNullOrEmpty(o.ToString()))
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsport", "3216");
                        if (o != null)
                            FmsrvPort = o.ToString();
                    }
                    if (string.IsNullOrEmpty(FmsrvCfgSet))
                    {
                        o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "configurationset", null);
                        if (o == null)
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "configurationset", null);
                        else if (string.IsNullOrEmpty(o.ToString()))
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "configurationset", null);
                        if (o != null)
                            FmsrvCfgSet = o.ToString();
                    }
                }
                catch (Exception exp)
                {
                    if (OMClientAddin_Globals.g_log != null)
                        OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Read Fmsrv settings:\n" + exp.Message + "\n" + exp.InnerException + "\n" + exp.StackTrace + "\n" + exp.Source);
                }
                if (Is64Bit)
                    sHklmKeyClientProgram = "HKEY_LOCAL_MACHINE\\Software\\Wow6432Node\\Priroza\\fomclient\\program";
                object oMaxLen = null;
                try
                {
                    oMaxLen = Microsoft.Win32.Registry.GetValue(sHkcuKeyClientProgram, "numgrabmaxlen", null);
                    if (oMaxLen == null)
                        oMaxLen = Microsoft.Win32.Registry.GetValue(sHklmKeyClientProgram, "numgrabmaxlen", null);
                }
                catch
                {
                }
                if (oMaxLen == null)
                    NumbersMaxLen = 20;
                else
                    NumbersMaxLen = Convert.ToInt32(oMaxLen);
                object oMinLen = null;
                try
                {
                    oMinLen = Microsoft.Win32.Registry.GetValue(sHkcuKeyClientProgram, "numgrabminlen", null);
                    if (oMinLen == null)
                        oMinLen = Microsoft.Win32.Registry.GetValue(sHklmKeyClientProgram, "numgrabminlen", null);
                }
                catch
                {
                }
                if (oMinLen == null)
                    NumbersMinLen = 6;
                else
                    NumbersMinLen = Convert.ToInt32(oMinLen);

                ReadFaxSettings();
                ReadVoxSettings();

                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sHkcuKeyClientOutlAddin);
                if (key == null)
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sHklmKeyClientOutlAddin);
                if (key != null)
                {
                o = key.GetValue("FindNumberInContactColumns");
                if (o == null)
                    FindNumberInContactColumns = FindNumberInContactDefaultColumns;
                else
                {
                    string[] cols = o.ToString().Split(new char[] { ',' });
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string col in cols)
                    {
                        sc.Add(col);
                    }
                    FindNumberInContactColumns = sc;
                }
                o = key.GetValue("FindNumberInAddrBookColumns");
                if (o == null)
                    FindNumberInAddrBookColumns = FindNumberInAddrBookDefaultColumns;
                else
                {
                    string[] cols = o.ToString().Split(new char[] { ',' });
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string col in cols)
                    {
                        sc.Add(col);
                    }
                    FindNumberInAddrBookColumns = sc;
                }
                o = key.GetValue("FindEmailInAddrBookColumns");
                if (o == null)
                    FindEmailInAddrBookColumns = FindEmailInAddrBookDefaultColumns;
                else
                {
                    string[] cols = o.ToString().Split(new char[] { ',' });
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string col in cols)
                    {
                        sc.Add(col);
                    }
                    FindEmailInAddrBookColumns = sc;
                }
                o = key.GetValue("FindEmailInContactColumns");
                if (o == null)
                    FindEmailInContactColumns = FindEmailInContactDefaultColumns;
                else
                {
                    string[] cols = o.ToString().Split(new char[] { ',' });
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string col in cols)
                    {
                        sc.Add(col);
                    }
                    FindEmailInContactColumns = sc;
                }
                o = key.GetValue("FindNumberContactFolders");
                if (o == null)
                    FindNumberContactFolders = new System.Collections.Specialized.StringCollection();
                else 
                {
                    string[] cols = o.ToString().Split(new char[] { ',' });
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string col in cols)
                    {
                        sc.Add(col);
                    }
                    FindNumberContactFolders = sc;
                }
                o = key.GetValue("FindEmailContactFolders");
                if (o == null)
                    FindEmailContactFolders = new System.Collections.Specialized.StringCollection();
                else 
                {
                    string[] cols = o.ToString().Split(new char[] { ',' });
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string col in cols)
                    {
                        sc.Add(col);
                    }
                    FindEmailContactFolders = sc;
                }
                }
                m_bLoaded = true;
                if (m_SettingsLoaded != null)
                    m_SettingsLoaded(this, null);
            }
            catch (Exception exp)
            {
                if (OMClientAddin_Globals.g_log != null)
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Load settings:\n" + exp.Message + "\n" + exp.InnerException + "\n" + exp.StackTrace + "\n" + exp.Source);
                m_bLoaded = false;
            }
            m_bLoading = false;

            if (OMClientAddin_Globals.g_log != null)
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, "Load Settings - End");

        }

        internal void Save()
        {
            if (OMClientAddin_Globals.g_log != null)
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, "Save Settings - Start");

            if (m_SettingsSaving != null)
                m_SettingsSaving(this, new System.ComponentModel.CancelEventArgs(false));
            try
            {
                Microsoft.Win32.RegistryKey keyUser = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(sHkcuKeyClientOutlAddin);
                if (keyUser == null)
                    return;
                foreach (KeyValuePair<string, object> item in m_dicSettings)
                {
                    if (!string.IsNullOrEmpty(item.Key))
                    {
                        if (item.Value == null)
                        {
                            try
                            {
                                keyUser.DeleteValue(item.Key);
                            }
                            catch
                            {
                            }
                        }
                        else if (item.Value is string)
                            keyUser.SetValue(item.Key, item.Value);
                        else if (item.Value is bool)
                            keyUser.SetValue(item.Key, ((bool)item.Value ? "1" : "0"));
                        else if (item.Value is int)
                            keyUser.SetValue(item.Key, item.Value.ToString());
                        else if (item.Value is System.Collections.Specialized.StringCollection)
                        {
                            string[] cols = new string[(item.Value as System.Collections.Specialized.StringCollection).Count];
                            (item.Value as System.Collections.Specialized.StringCollection).CopyTo(cols, 0);
                            keyUser.SetValue(item.Key, string.Join(",", cols));
                        }
                        else
                            keyUser.SetValue(item.Key, item.Value.ToString());
                    }
                }
                if (OMClientAddin_Globals.g_log != null)
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, "Save Settings - End");
            }
            catch (Exception exp)
            {
                if (OMClientAddin_Globals.g_log != null)
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Load settings:\n" + exp.Message + "\n" + exp.InnerException + "\n" + exp.StackTrace + "\n" + exp.Source);
                m_bLoaded = false;
            }
        }

        private void PropertyChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
        }
        
        private void SettingsLoadedEventHandler(object sender, System.Configuration.SettingsLoadedEventArgs e) {
            try
            {
                foaming.GetUserInfo();
            }
            catch(Exception exp)
            {
                if (OMClientAddin_Globals.g_log != null)
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Read Usersettings from Server:\n" + exp.Message + "\n" + exp.InnerException + "\n" + exp.StackTrace + "\n" + exp.Source);
            }
        }
        
        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e) {
            try
            {
                Microsoft.Win32.Registry.SetValue(sHkcuKeyClientProgram, "numgrabmaxlen", NumbersMaxLen.ToString(), Microsoft.Win32.RegistryValueKind.String);
                Microsoft.Win32.Registry.SetValue(sHkcuKeyClientProgram, "numgrabminlen", NumbersMinLen.ToString(), Microsoft.Win32.RegistryValueKind.String);
                if (CreateJournalEntries || OpenContacts)
                    Microsoft.Win32.Registry.SetValue(sHkcuKeyClientProgram, "notifyincomingoutlook", "1", Microsoft.Win32.RegistryValueKind.String);
                if (!string.IsNullOrEmpty(VoxToMyPhone))
                    Microsoft.Win32.Registry.SetValue(sHkcuKeyClient, "tomyphonenumber", VoxToMyPhone, Microsoft.Win32.RegistryValueKind.String);
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sHkcuAddrExt, true);
                if (key == null)
                {
                    if (Is64Bit)
                        sHklmAddrExt = "SOFTWARE\\Wow6432Node\\Priroza\\AddrExt";
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sHklmAddrExt, true);
                }
                if (key != null)
                {
                    key.SetValue("AddrExtAktiv", (AddrExtSmsEnabled ? 1 : 0), Microsoft.Win32.RegistryValueKind.DWord);
                    key.SetValue("FaxPostfix", AddrExtFaxPostfix, Microsoft.Win32.RegistryValueKind.String);
                    key.SetValue("FaxPrefix", AddrExtFaxPrefix, Microsoft.Win32.RegistryValueKind.String);
                    string sSmsNumbers = "";
                    foreach (string str in AddrExtSmsStarts)
                    {
                        if (!string.IsNullOrEmpty(sSmsNumbers))
                            sSmsNumbers += ",";
                        sSmsNumbers += str;
                    }
                    key.SetValue("SMSNumbers", sSmsNumbers, Microsoft.Win32.RegistryValueKind.String);
                    key.SetValue("SmsPostfix", AddrExtSmsPostfix, Microsoft.Win32.RegistryValueKind.String);
                    key.SetValue("SmsPrefix", AddrExtSmsPrefix, Microsoft.Win32.RegistryValueKind.String);
                }
            }
            catch (Exception exp)
            {
                if (OMClientAddin_Globals.g_log != null)
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Save settings:\n" + exp.Message + "\n" + exp.InnerException + "\n" + exp.StackTrace + "\n" + exp.Source);
            }
        }

        internal bool ReadVoxSettings()
        {
            if (OMClientAddin_Globals.g_log != null)
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, "Read Voxsettings: start");
            if (Is64Bit)
                sHklmKeyClient = "HKEY_LOCAL_MACHINE\\Software\\Wow6432Node\\Priroza\\fomclient";
            object o = null;
            try
            {
                if (string.IsNullOrEmpty(FmsrvServer))
                {
                    o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "fmsname", null);
                    if (o == null)
                        o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsname", null);
                    else if (string.IsNullOrEmpty(o.ToString()))
                        o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsname", null);
                    if (o != null)
                        FmsrvServer = o.ToString();
                }
                if (string.IsNullOrEmpty(FmsrvPort))
                {
                    o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "fmsport", "3216");
                    if (o == null)
                        o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsport", "3216");
                    else if (string.IsNullOrEmpty(o.ToString()))
                        o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsport", "3216");
                    if (o != null)
                        FmsrvPort = o.ToString();
                }
                if (string.IsNullOrEmpty(FmsrvCfgSet))
                {
                    o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "configurationset", null);
                    if (o == null)
                        o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "configurationset", null);
                    else if (string.IsNullOrEmpty(o.ToString()))
                        o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "configurationset", null);
                    if (o != null)
                        FmsrvCfgSet = o.ToString();
                }

                // FmsrvVoiceGwComp
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "voicegwcomp", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "voicegwcomp", null);
                if (o != null)
                    FmsrvVoiceGwComp = o.ToString();

                // FmsrvVoiceComp
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "voicecomp", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "voicecomp", null);
                if (o != null)
                    FmsrvVoiceComp = o.ToString();

                // FmsrvInfoComp
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "infocomp", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "infocomp", null);
                if (o != null)
                    FmsrvInfoComp = o.ToString();

                //VoxNumber
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "voicebox", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "voicebox", null);
                if (o != null)
                    VoxNumber = o.ToString();

                // ToMyPhoneNumber
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "tomyphonenumber", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "tomyphonenumber", null);
                if (o != null)
                    VoxToMyPhone = o.ToString();

                // ToMyPhoneMsn
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "tomyphonemsn", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "tomyphonemsn", null);
                if (o != null)
                    VoxToMyPhoneMsn = o.ToString();

                // phonenumber
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "phonenumber", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "phonenumber", null);
                if (o != null)
                    VoxPhoneNumber = o.ToString();
                
                // pin
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "pin", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "pin", null);
                if (o != null)
                    VoxPin = o.ToString();
                
                // voiceproj
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "voiceproj", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "voiceproj", null);
                if (o != null)
                    VoxProject = o.ToString();
                
                // voicelang
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "voicelang", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "voicelang", null);
                if (o != null)
                    VoxLanguage = o.ToString();
                
                // mwinmb
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "mwinmb", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "mwinmb", null);
                if (o != null)
                    VoxMwi = o.ToString();
                
                // allowednmb
                VoxAllowed = new System.Collections.Specialized.StringCollection();
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "allowednmb1", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "allowednmb1", null);
                if (o != null)
                    VoxAllowed.Add(o.ToString());

                // allowednmb
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "allowednmb2", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "allowednmb2", null);
                if (o != null)
                    VoxAllowed.Add(o.ToString());

                // allowednmb
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "allowednmb3", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "allowednmb3", null);
                if (o != null)
                    VoxAllowed.Add(o.ToString());

                // faxnumber
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "faxnumber", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "faxnumber", null);
                if (o != null)
                    FaxNumber = o.ToString();
                
                // smsnumber
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "smsnumber", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "smsnumber", null);
                if (o != null)
                    SmsNumber = o.ToString();
                
                // smsmaxparts
                o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "smsmaxparts", null);
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "smsmaxparts", null);
                if (o != null)
                {
                    int smsMaxParts = 1;
                    if (int.TryParse(o.ToString(), out smsMaxParts))
                        SmsMaxParts = smsMaxParts;
                    else
                        SmsMaxParts = 1;
                }
            }
            catch (Exception exp)
            {
                VoxAllowed = new System.Collections.Specialized.StringCollection();
                if (OMClientAddin_Globals.g_log != null)
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Read Voxsettings:\n" + exp.Message + "\n" + exp.InnerException + "\n" + exp.StackTrace + "\n" + exp.Source);
                return false;
            }
            return !string.IsNullOrEmpty(VoxPhoneNumber);
        }

        internal bool ReadFaxSettings()
        {
            if (OMClientAddin_Globals.g_log != null)
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, "Read Faxsettings: start");
            object o = null;
            try
            {
                try
                {
                    if (string.IsNullOrEmpty(FmsrvServer))
                    {
                        o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "fmsname", null);
                        if (o == null)
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsname", null);
                        else if (string.IsNullOrEmpty(o.ToString()))
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsname", null);
                        if (o != null)
                            FmsrvServer = o.ToString();
                    }
                    if (string.IsNullOrEmpty(FmsrvPort))
                    {
                        o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "fmsport", "3216");
                        if (o == null)
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsport", "3216");
                        else if (string.IsNullOrEmpty(o.ToString()))
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "fmsport", "3216");
                        if (o != null)
                            FmsrvPort = o.ToString();
                    }
                    if (string.IsNullOrEmpty(FmsrvCfgSet))
                    {
                        o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "configurationset", null);
                        if (o == null)
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "configurationset", null);
                        else if (string.IsNullOrEmpty(o.ToString()))
                            o = Microsoft.Win32.Registry.GetValue(sHklmKeyClient, "configurationset", null);
                        if (o != null)
                            FmsrvCfgSet = o.ToString();
                    }
                }
                catch (Exception exp)
                {
                    if (OMClientAddin_Globals.g_log != null)
                        OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Read Fax Fmsrv settings:\n" + exp.Message + "\n" + exp.InnerException + "\n" + exp.StackTrace + "\n" + exp.Source);
                }

                Microsoft.Win32.RegistryKey addrExtKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sHkcuAddrExt);
                if (Is64Bit)
                    sHklmAddrExt = "SOFTWARE\\Wow6432Node\\Priroza\\AddrExt";
                if (addrExtKey == null)
                    addrExtKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sHklmAddrExt);
                if (addrExtKey != null)
                {
                    o = addrExtKey.GetValue("AddrExtAktiv", 1);
                    if (o != null)
                    {
                        AddrExtSmsEnabled = (System.Convert.ToInt32(o) > 0 ? true : false);
                        AddrExtFaxEnabled = (System.Convert.ToInt32(o) > 0 ? true : false);
                    }
                    o = addrExtKey.GetValue("FaxPostfix", "]");
                    if (o != null)
                        AddrExtFaxPostfix = o.ToString();
                    o = addrExtKey.GetValue("FaxPrefix", "[FAX:");
                    if (o != null)
                        AddrExtFaxPrefix = o.ToString();
                    o = addrExtKey.GetValue("SMSNumbers", "+4915,+4916,+4917,004915,004916,004917,015,016,017");
                    if (o != null)
                    {
                        AddrExtSmsStarts = new System.Collections.Specialized.StringCollection();
                        string[] cols = o.ToString().Split(new char[] { ',' });
                        foreach (string col in cols)
                        {
                            AddrExtSmsStarts.Add(col);
                        }
                    }
                    o = addrExtKey.GetValue("SmsPostfix", "]");
                    if (o != null)
                        AddrExtSmsPostfix = o.ToString();
                    o = addrExtKey.GetValue("SmsPrefix", "[SMS:");
                    if (o != null)
                        AddrExtSmsPrefix = o.ToString();
                }
                Microsoft.Win32.RegistryKey faxKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sHkcuFaxclient);
                if (Is64Bit)
                    sHklmFaxclient = "SOFTWARE\\Wow6432Node\\Priroza\\FaxClient";
                if (faxKey == null)
                    faxKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sHklmFaxclient);
                if (faxKey != null)
                {
                    object muxMailMode = faxKey.GetValue("MuxerMailMode");
                    if (muxMailMode == null)
                    {
                        faxKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sHklmFaxclient);
                        if (faxKey != null)
                            muxMailMode = faxKey.GetValue("MuxerMailMode");
                    }
                    if (muxMailMode == null)
                        FaxPreviewBeforeSend = false;
                    else if (muxMailMode != null)
                    {
                        long lMode = 1;
                        if (!long.TryParse(muxMailMode.ToString(), out lMode))
                            lMode = 1;
                        FaxPreviewBeforeSend = ((lMode / 2) > 0);
                    }
                }
                else
                    FaxPreviewBeforeSend = false;
            }
            catch (Exception exp)
            {
                if (OMClientAddin_Globals.g_log != null)
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Read Faxsettings:\n" + exp.Message + "\n" + exp.InnerException + "\n" + exp.StackTrace + "\n" + exp.Source);
                return false;
            }
            return true;
        }

        internal string VoxLogCall {
            get {
                return System.Convert.ToString(this["VoxLogCall", ""]);
            }
            set {
                this["VoxLogCall"] = value;
            }
        }
        
        internal string VoxCallerNumberReporting {
            get {
                return System.Convert.ToString(this["VoxCallerNumberReporting", ""]);
            }
            set {
                this["VoxCallerNumberReporting"] = value;
            }
        }
        
        internal string AddrExtFaxPrefix {
            get {
                return System.Convert.ToString(this["AddrExtFaxPrefix", "[FAX:"]);
            }
            set {
                this["AddrExtFaxPrefix"] = value;
            }
        }
        
        internal string AddrExtFaxPostfix {
            get {
                return System.Convert.ToString(this["AddrExtFaxPostfix", "]"]);
            }
            set {
                this["AddrExtFaxPostfix"] = value;
            }
        }
        
        internal string AddrExtSmsPrefix {
            get {
                return System.Convert.ToString(this["AddrExtSmsPrefix", "[SMS:"]);
            }
            set {
                this["AddrExtSmsPrefix"] = value;
            }
        }
        
        internal string AddrExtSmsPostfix {
            get {
                return System.Convert.ToString(this["AddrExtSmsPostfix", "]"]);
            }
            set {
                this["AddrExtSmsPostfix"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection AddrExtSmsStarts
        {
            get 
            {
                System.Collections.Specialized.StringCollection scDefaultStrings = new System.Collections.Specialized.StringCollection();
                scDefaultStrings.Add("+4915");
                scDefaultStrings.Add("+4916");
                scDefaultStrings.Add("+4917");
                scDefaultStrings.Add("004917");
                scDefaultStrings.Add("004915");
                scDefaultStrings.Add("004916");
                scDefaultStrings.Add("004917");
                scDefaultStrings.Add("015");
                scDefaultStrings.Add("016");
                scDefaultStrings.Add("017");
                object oStored = this["AddrExtSmsStarts", scDefaultStrings];
                if (oStored is string)
                {
                    string[] cols = oStored.ToString().Split(',');
                    scDefaultStrings = new System.Collections.Specialized.StringCollection();
                    foreach (string col in cols)
                    {
                        scDefaultStrings.Add(col);
                    }
                }
                else if (oStored is System.Collections.Specialized.StringCollection)
                    return (System.Collections.Specialized.StringCollection)oStored;
                return scDefaultStrings;
            }
            set
            {
                this["AddrExtSmsStarts"] = value;
            }
        }
        
        internal bool AddrExtFaxEnabled {
            get {
                return System.Convert.ToBoolean(this["AddrExtFaxEnabled", true]);
            }
            set {
                this["AddrExtFaxEnabled"] = value;
            }
        }
        
        internal bool AddrExtSmsEnabled {
            get {
                return System.Convert.ToBoolean(this["AddrExtSmsEnabled", true]);
            }
            set {
                this["AddrExtSmsEnabled"] = value;
            }
        }

        internal bool AddrExtInTheCloud
        {
            get
            {
                return System.Convert.ToBoolean(this["AddrExtInTheCloud", true]);
            }
            set
            {
                this["AddrExtInTheCloud"] = value;
            }
        }
        
        public bool AddrExtEXAddr2Name {
            get {
                return System.Convert.ToBoolean(this["AddrExtEXAddr2Name", true]);
            }
            set {
                this["AddrExtEXAddr2Name"] = value;
            }
        }

        internal bool FindNumberInContactEnabled
        {
            get
            {
                return System.Convert.ToBoolean(this["FindNumberInContactEnabled", true]);
            }
            set
            {
                this["FindNumberInContactEnabled"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection FindNumberInContactColumns
        {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultColumns = new System.Collections.Specialized.StringCollection();
                scDefaultColumns.Add("PrimaryTelephoneNumber");
                scDefaultColumns.Add("BusinessTelephoneNumber");
                scDefaultColumns.Add("Business2TelephoneNumber");
                scDefaultColumns.Add("MobileTelephoneNumber");
                scDefaultColumns.Add("HomeTelephoneNumber");
                scDefaultColumns.Add("CompanyMainTelephoneNumber");
                scDefaultColumns.Add("AssistantTelephoneNumber");
                scDefaultColumns.Add("CallbackTelephoneNumber");
                scDefaultColumns.Add("CarTelephoneNumber");
                scDefaultColumns.Add("ISDNNumber");
                scDefaultColumns.Add("Home2TelephoneNumber");
                scDefaultColumns.Add("OtherTelephoneNumber");
                scDefaultColumns.Add("PagerNumber");
                scDefaultColumns.Add("RadioTelephoneNumber");
                scDefaultColumns.Add("TTYTDDTelephoneNumber");
                object oStored = this["FindNumberInContactColumns", scDefaultColumns];
                if (oStored is System.Collections.Specialized.StringCollection)
                    return (System.Collections.Specialized.StringCollection)oStored;
                else if (oStored is string)
                {
                    scDefaultColumns.AddRange(oStored.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultColumns;
                }
                else
                    return ((System.Collections.Specialized.StringCollection)(this["FindNumberInContactColumns", scDefaultColumns]));
            }
            set
            {
                this["FindNumberInContactColumns"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection FindEmailInContactDefaultColumns {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultColumns = new System.Collections.Specialized.StringCollection();
                scDefaultColumns.Add("Email1Address");
                scDefaultColumns.Add("Email2Address");
                scDefaultColumns.Add("Email3Address");
                scDefaultColumns.Add("Email1DisplayName");
                scDefaultColumns.Add("Email2DisplayName");
                scDefaultColumns.Add("Email3DisplayName");
                scDefaultColumns.Add("FullName");
                scDefaultColumns.Add("FirstName");
                scDefaultColumns.Add("LastName");
                scDefaultColumns.Add("LastNameAndFirstName");
                scDefaultColumns.Add("NickName");
                scDefaultColumns.Add("PrimaryTelephoneNumber");
                scDefaultColumns.Add("BusinessTelephoneNumber");
                scDefaultColumns.Add("Business2TelephoneNumber");
                scDefaultColumns.Add("MobileTelephoneNumber");
                scDefaultColumns.Add("HomeTelephoneNumber");
                scDefaultColumns.Add("CompanyMainTelephoneNumber");
                scDefaultColumns.Add("AssistantTelephoneNumber");
                scDefaultColumns.Add("CallbackTelephoneNumber");
                scDefaultColumns.Add("CarTelephoneNumber");
                scDefaultColumns.Add("ISDNNumber");
                scDefaultColumns.Add("Home2TelephoneNumber");
                scDefaultColumns.Add("OtherTelephoneNumber");
                scDefaultColumns.Add("PagerNumber");
                scDefaultColumns.Add("RadioTelephoneNumber");
                scDefaultColumns.Add("TTYTDDTelephoneNumber");
                scDefaultColumns.Add("User1");
                scDefaultColumns.Add("User2");
                scDefaultColumns.Add("User3");
                scDefaultColumns.Add("User4");
                return scDefaultColumns;
            }
        }

        internal System.Collections.Specialized.StringCollection FindNumberInContactDefaultColumns {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultColumns = new System.Collections.Specialized.StringCollection();
                scDefaultColumns.Add("PrimaryTelephoneNumber");
                scDefaultColumns.Add("BusinessTelephoneNumber");
                scDefaultColumns.Add("Business2TelephoneNumber");
                scDefaultColumns.Add("MobileTelephoneNumber");
                scDefaultColumns.Add("HomeTelephoneNumber");
                scDefaultColumns.Add("CompanyMainTelephoneNumber");
                scDefaultColumns.Add("AssistantTelephoneNumber");
                scDefaultColumns.Add("CallbackTelephoneNumber");
                scDefaultColumns.Add("CarTelephoneNumber");
                scDefaultColumns.Add("ISDNNumber");
                scDefaultColumns.Add("Home2TelephoneNumber");
                scDefaultColumns.Add("OtherTelephoneNumber");
                scDefaultColumns.Add("PagerNumber");
                scDefaultColumns.Add("RadioTelephoneNumber");
                scDefaultColumns.Add("TTYTDDTelephoneNumber");
                return scDefaultColumns;
            }
        }

        internal bool NoAutoFindEmailExplorer
        {
            get
            {
                return System.Convert.ToBoolean(this["NoAutoFindEmailExplorer", true]);
            }
            set
            {
                this["NoAutoFindEmailExplorer"] = value;
            }
        }

        internal bool NoAutoFindEmailInspector
        {
            get
            {
                return System.Convert.ToBoolean(this["NoAutoFindEmailInspector", true]);
            }
            set
            {
                this["NoAutoFindEmailInspector"] = value;
            }
        }

        internal string LogLevel
        {
            get
            {
                return System.Convert.ToString(this["LogLevel", "Debug"]);
            }
            set
            {
                this["LogLevel"] = value;
            }
        }

        internal int ReturnNameFormat
        {
            get
            {
                return System.Convert.ToInt32(this["ReturnNameFormat", 0]);
            }
            set
            {
                this["ReturnNameFormat"] = value;
            }
        }

        private bool m_bLoaded = false;
        private bool m_bLoading = false;
        
        private object this[string settingname, object defaultvalue]
        {
            get
            {
                if (!m_bLoaded && !m_bLoading)
                    Load();
                if (m_dicSettings.ContainsKey(settingname))
                {
                    if (m_dicSettings[settingname] == null)
                        return defaultvalue;
                    else
                        return m_dicSettings[settingname];
                }
                else
                {
                    m_dicSettings[settingname] = LoadSimple(settingname, defaultvalue);
                    if (m_dicSettings[settingname] == null)
                        return defaultvalue;
                    else
                        return m_dicSettings[settingname];
                }
            }
        }

        private object this[string settingname]
        {
            set
            {
                if (m_SettingChanging != null && m_bLoaded)
                    m_SettingChanging(this, new System.Configuration.SettingChangingEventArgs(settingname, GetType().ToString(), settingname, value, false));
                m_dicSettings[settingname] = value;
                if (m_PropertyChanged != null && m_bLoaded)
                    m_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(settingname)); 
            }
        }

        private string m_sUserName;
        private bool m_bAllreadyGotUserName;

        internal string UserName
        {
            get
            {
                if (!m_bAllreadyGotUserName)
                {
                    object o = null;
                    try
                    {
                        // Get the Domain\Username
                        m_sUserName = String.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);
                        
                        o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClientProgram, "cfgpw", null);
                        bool bcfgpw = false;
                        if (o != null)
                        {
                            if (o.ToString() == "1")
                                bcfgpw = true;
                        }
                        else 
                            o = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Priroza\\fomclient\\program", "cfgpw", null);
                        if (o != null)
                        {
                            if (o.ToString() == "1")
                                bcfgpw = true;
                        }
                        else if (Is64Bit)
                            o = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Priroza\\fomclient\\program", "cfgpw", null);
                        if (o != null)
                        {
                            if (o.ToString() == "1")
                                bcfgpw = true;
                        }
                        if (bcfgpw)
                        {
                            o = Microsoft.Win32.Registry.GetValue(sHkcuKeyClient, "username", null);
                            if (o != null)
                            {
                                m_bAllreadyGotUserName = true;
                                if (!string.IsNullOrEmpty(o.ToString()))
                                    m_sUserName = o.ToString();
                            }
                            else
                                o = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Priroza\\fomclient", "username", null);
                            if (o != null)
                            {
                                m_bAllreadyGotUserName = true;
                                if (!string.IsNullOrEmpty(o.ToString()))
                                    m_sUserName = o.ToString();
                            }
                            else if (Is64Bit)
                                o = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Priroza\\fomclient", "username", null);
                            if (o != null)
                            {
                                m_bAllreadyGotUserName = true;
                                if (!string.IsNullOrEmpty(o.ToString()))
                                    m_sUserName = o.ToString();
                            }
                        }
                    }
                    catch
                    {
                        m_bAllreadyGotUserName = false;
                    }
                }
                return m_sUserName;
            }
        }
    }
}
