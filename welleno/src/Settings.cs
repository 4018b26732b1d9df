/*
 * Keeps the add-in's settings in one shared cache that is filled lazily from the Windows registry.
 * The first property read runs Load. Load takes the server connection, number lengths, fax,
 * address-extension and voice values from several client keys, then the list settings from the
 * add-in key. Any other setting is read on first access through LoadSimple and cached. Property
 * setters change only the cache and raise change events once a load has completed. Save first runs
 * the SettingsSaving handler, which mirrors some values into other keys, and then writes each
 * cached entry as a string under the user add-in key, deleting entries set to null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using NSpring.Logging;

namespace BrareMex.Client.OutlookAddin 
{
    /// <summary>
    /// Each setting is a property over one dictionary keyed by the setting's name. That same name
    /// is the registry value name under the add-in key, both for LoadSimple and for Save. Changing
    /// the string key in a property therefore changes where the setting is read and saved, and any
    /// value stored under the old name is no longer found.
    /// </summary>
    internal sealed class Settings
    {
        #region



        // Registry Settings für AddIn
        const string sHkcuKeyClientOutlAddin = "Software\\Priroza\\fomclient\\outlook\\addin";
        /// <summary>
        /// Same relative path as the user key, opened under Registry.LocalMachine by LoadSimple and
        /// Load when the user hive gives nothing.
        /// </summary>
        const string sHklmKeyClientOutlAddin = "Software\\Priroza\\fomclient\\outlook\\addin";
        /// <summary>
        /// LoadSimple tries this key as its third location whenever the plain machine key is
        /// missing, whatever the process bitness.
        /// </summary>
        const string sHklmKeyWow64ClientOutlAddin = "Software\\Wow6432Node\\Priroza\\fomclient\\outlook\\addin";
        // Registry Settings für OM-Client (fmsrv)
        const string sHkcuKeyClientProgram = "HKEY_CURRENT_USER\\Software\\Priroza\\fomclient\\program";
        /// <summary>
        /// Client key read by GetClientValue, ReadFmsrvConnection, Load and UserName before its
        /// machine counterpart. The saving handler writes tomyphonenumber here.
        /// </summary>
        const string sHkcuKeyClient = "HKEY_CURRENT_USER\\Software\\Priroza\\fomclient";
        /// <summary>
        /// Relative path opened under Registry.CurrentUser by ReadFaxSettings, and with write
        /// access by the saving handler.
        /// </summary>
        const string sHkcuAddrExt = "Software\\Priroza\\AddrExt";
        const string sHkcuFaxclient = "Software\\Priroza\\FaxClient";
        #endregion RegistryPathKeys


        #region OMClientSettings
        

        /// <summary>
        /// Single shared instance created at type load; the constructor wires the class's own
        /// handlers, so the save and load side effects run for every Save and Load.
        /// </summary>
        private static Settings defaultInstance = new Settings();
        /// <summary>
        /// The cache behind every property. A value is either the raw registry object cached from
        /// LoadSimple (string, int or bool) or whatever a setter assigned, such as a
        /// StringCollection or an MsoBarPosition. A null value marks the entry for deletion in
        /// Save.
        /// </summary>
        private Dictionary<string, object> m_dicSettings = new Dictionary<string, object>();

        /// <summary>
        /// These machine paths are instance fields rather than constants because Load,
        /// ReadVoxSettings, ReadFaxSettings and the saving handler replace them with their
        /// Wow6432Node form in a 64-bit process.
        /// </summary>
        private string sHklmKeyClientProgram            = "HKEY_LOCAL_MACHINE\\Software\\Priroza\\fomclient\\program";
        private string sHklmKeyClient                   = "HKEY_LOCAL_MACHINE\\Software\\Priroza\\fomclient";
        /// <summary>
        /// Relative path used with Registry.LocalMachine.OpenSubKey, unlike the two full paths
        /// above, which go to Registry.GetValue.
        /// </summary>
        private string sHklmAddrExt                     = "Software\\Priroza\\AddrExt";
        private string sHklmFaxclient                   = "Software\\Priroza\\FaxClient";

        /// <summary>
        /// True only after a Load that reached its end without an exception. A failed Load or a
        /// failed Save clears it again, which makes the next indexer read start a new load.
        /// </summary>
        private bool m_bLoaded;
        /// <summary>
        /// True only while Load runs. It keeps property reads inside Load from starting another
        /// Load.
        /// </summary>
        private bool m_bLoading;

        /// <summary>
        /// Subscribes its own handlers before any load.
        /// </summary>
        internal Settings()
        {
            // These subscriptions run before any caller can subscribe, so they are the first
            // handlers on each event.
            SettingChanging += this.SettingChangingEventHandler;
            SettingsSaving += this.SettingsSavingEventHandler;
            SettingsLoaded += this.SettingsLoadedEventHandler;
            PropertyChanged += this.PropertyChangedEventHandler;
        }

        /// <summary>
        /// Every caller shares this one instance and its cache. No load happens here; the first
        /// indexer read starts it.
        /// </summary>
        internal static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        #region PublicMethods

        /// <summary>
        /// Reads everything again. Values already cached for the server connection are kept because
        /// Load only fills empty ones.
        /// </summary>
        public void Reload()
        {
            // Load does not clear the cache. It refreshes only the entries it assigns itself: the
            // client-key values, the number lengths, the fax and address-extension values, and the
            // six lists. Other entries already cached keep their values. Because m_bLoaded is
            // still true from the earlier load, the assignments made during this reload do raise
            // SettingChanging and PropertyChanged.
            Load();
        }

        #endregion Public methods

        #region PrivateMethods
        /// <summary>
        /// Reads one value from the add-in key. The user hive is tried first, then the machine key,
        /// then the Wow6432Node machine key. A key that exists stops the search even when the value
        /// is missing in it. Any exception is logged and the default returned.
        /// </summary>
        private object LoadSimple(string sRegKeyName, object defaultvalue)
        {
            // A null or empty name skips the registry and returns the default without reading
            // anything. The indexer still caches that default under the name.
            if (String.IsNullOrEmpty(sRegKeyName))
            {
                return defaultvalue;
            }
            else
            {
                object o = null;
                try
                {
                    // Opened read-only. GetValue without a default returns null for a missing
                    // value, which is how this step tells a missing value from a present one.
                    RegistryKey basekey = Registry.CurrentUser.OpenSubKey(sHkcuKeyClientOutlAddin);
                    if (basekey != null)
                    {
                        o = basekey.GetValue(sRegKeyName);
                        // Booleans are stored as the strings "0" and "1" (see Save). Any other
                        // text, for example "true", yields the default and not a parse.
                        if ((defaultvalue is Boolean) && (o != null))
                        {
                            // Only an exact "0" or "1" converts. A REG_DWORD 1 also matches,
                            // because the int's ToString is "1", so it yields true.
                            if (o.ToString().CompareTo("0") == 0)
                            {
                                return false;
                            }
                            if (o.ToString().CompareTo("1") == 0)
                            {
                                return true;
                            }
                            return defaultvalue;
                        }
                        // With o null the user key exists without this value, and the machine
                        // key is asked next.
                        if (o != null)
                            return o;
                    }
                    // By this point the user lookup has already returned whenever it found a
                    // value, so this condition always holds and the machine key is always opened
                    // next.
                    if ((basekey==null) || (o==null))
                    basekey = Registry.LocalMachine.OpenSubKey(sHklmKeyClientOutlAddin);
                    if (basekey != null)
                    {
                        // Here GetValue gets the default, so o is never null and ToString below
                        // cannot fail on a missing value.
                        o = basekey.GetValue(sRegKeyName, defaultvalue);
                        // When the value is missing, o is the boolean default itself, whose
                        // ToString is "True" or "False". Neither matches "0" or "1", so the
                        // default comes back unchanged.
                        if (defaultvalue is Boolean)
                        {
                            if (o.ToString().CompareTo("0") == 0)
                            {
                                return false;
                            }
                            if (o.ToString().CompareTo("1") == 0)
                            {
                                return true;
                            }
                            return defaultvalue;
                        }
                        // Non-boolean values come back raw: a REG_SZ as a string, a REG_DWORD as
                        // an int. That is why the property getters convert what the indexer
                        // returns.
                        return o;
                    }
                    // This point is reached only when the plain machine key is missing, because an
                    // existing machine key returns above.
                    if ((basekey == null) || (o == null))
                        basekey = Registry.LocalMachine.OpenSubKey(sHklmKeyWow64ClientOutlAddin);
                    if (basekey != null)
                    {
                        o = basekey.GetValue(sRegKeyName, defaultvalue);
                        if (defaultvalue is Boolean)
                        {
                            if (o.ToString().CompareTo("0") == 0)
                            {
                                return false;
                            }
                            if (o.ToString().CompareTo("1") == 0)
                            {
                                return true;
                            }
                            return defaultvalue;
                        }
                        return o;
                    }
                    // Reached only when none of the three keys exists.
                    if ((basekey == null) || (o == null))
                    {
                        return defaultvalue;
                    }
                }
                catch (Exception e)
                {
                    // Errors such as a denied key open are logged only when the global log exists.
                    // The default is then returned below.
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception,
                                                            "LoadSimple(" + sRegKeyName + "):\n" +
                                                            e.Message + "\n" +
                                                            e.InnerException + "\n" +
                                                            e.StackTrace + "\n" +
                                                            e.Source);
                    }
                }
            }
            // Also reached after a caught exception, so a failed read yields the default, which
            // the indexer then caches for the rest of the session.
            return defaultvalue;
        }

        // Reads a value of the client key, first for the current user, then for the machine
        private object GetClientValue(string sValueName)
        {
            // Registry.GetValue returns null for a missing key and for a missing value alike, so
            // either case falls through to the machine key. An empty string in the user hive is
            // returned as it is and does not fall through.
            object o = Registry.GetValue(sHkcuKeyClient, sValueName, null);
            if (o == null)
            {
                // Whether sHklmKeyClient is the Wow6432Node path depends on whether
                // ReadVoxSettings has already run in a 64-bit process.
                o = Registry.GetValue(sHklmKeyClient, sValueName, null);
            }
            return o;
        }

        // Reads server name, port and configuration set if they are not set yet
        private void ReadFmsrvConnection()
        {
            object o = null;
            // Has the same three lookups as the first part of Load. Values Load has already filled
            // make these blocks no-ops, so in practice the method only retries values that are
            // still empty.
            if (String.IsNullOrEmpty(FmsrvServer))
            {
                o = Registry.GetValue(sHkcuKeyClient, "fmsname", null);
                // Unlike GetClientValue, an empty user-hive string also falls through to the
                // machine key here.
                if ((o == null) || String.IsNullOrEmpty(o.ToString()))
                {
                    o = Registry.GetValue(sHklmKeyClient, "fmsname", null);
                }
                // When both hives lack the value the setting stays empty, so the next call of this
                // method looks it up again.
                if (o != null)
                {
                    FmsrvServer = o.ToString();
                }
            }

            if (String.IsNullOrEmpty(FmsrvPort))
            {
                // Because "3216" is the default, o is only null when the key is missing; that
                // default also stops the machine lookup when the user value is absent.
                o = Registry.GetValue(sHkcuKeyClient, "fmsport", "3216");
                if ((o == null) || String.IsNullOrEmpty(o.ToString()))
                {
                    o = Registry.GetValue(sHklmKeyClient, "fmsport", "3216");
                }
                if (o != null)
                {
                    FmsrvPort = o.ToString();
                }
            }

            if (String.IsNullOrEmpty(FmsrvCfgSet))
            {
                o = Registry.GetValue(sHkcuKeyClient, "configurationset", null);
                if ((o == null) || String.IsNullOrEmpty(o.ToString()))
                {
                    o = Registry.GetValue(sHklmKeyClient, "configurationset", null);
                }
                if (o != null)
                {
                    FmsrvCfgSet = o.ToString();
                }
            }
        }

        #endregion PrivateMethods

        #region Settings

        /// <summary>
        /// Convert.ToString turns the cached object into text. A REG_DWORD stored under this name
        /// would come back as digits.
        /// </summary>
        internal string OutlookCaption
        {
            get
            {
                return Convert.ToString(this["OutlookCaption", "BrareMex Client"]);
            }
            set
            {
                this["OutlookCaption"] = value;
            }
        }

        /// <summary>
        /// A "0" or "1" string from the registry already reaches here as a bool through LoadSimple.
        /// A bool assigned by code is cached as it is.
        /// </summary>
        internal bool ExplorerTbPositionWasSaved
        {
            get
            {
                return Convert.ToBoolean(this["ExplorerTbPositionWasSaved", false]);
            }
            set
            {
                this["ExplorerTbPositionWasSaved"] = value;
            }
        }

        /// <summary>
        /// A REG_DWORD arrives as an int, and a string such as "120" is parsed to 120. Non-numeric
        /// text makes Convert.ToInt32 throw to the caller of the getter.
        /// </summary>
        internal int ExplorerTbRowIndex
        {
            get
            {
                return Convert.ToInt32(this["ExplorerTbRowIndex", 0]);
            }
            set
            {
                this["ExplorerTbRowIndex"] = value;
            }
        }

        internal int ExplorerTbWidth
        {
            get
            {
                return Convert.ToInt32(this["ExplorerTbWidth", 0]);
            }
            set
            {
                this["ExplorerTbWidth"] = value;
            }
        }

        internal int ExplorerTbLeft
        {
            get
            {
                return Convert.ToInt32(this["ExplorerTbLeft", 0]);
            }
            set
            {
                this["ExplorerTbLeft"] = value;
            }
        }

        internal int ExplorerTbTop
        {
            get
            {
                return Convert.ToInt32(this["ExplorerTbTop", 0]);
            }
            set
            {
                this["ExplorerTbTop"] = value;
            }
        }

        internal int ExplorerTbHeight
        {
            get
            {
                return Convert.ToInt32(this["ExplorerTbHeight", 0]);
            }
            set
            {
                this["ExplorerTbHeight"] = value;
            }
        }

        /// <summary>
        /// Unlike most layout values, the visibility flags below default to true when nothing is
        /// stored.
        /// </summary>
        internal bool ExplorerTbVisible
        {
            get
            {
                return Convert.ToBoolean(this["ExplorerTbVisible", true]);
            }
            set
            {
                this["ExplorerTbVisible"] = value;
            }
        }

        internal bool FaxOptionsVisible
        {
            get
            {
                return Convert.ToBoolean(this["FaxOptionsVisible", true]);
            }
            set
            {
                this["FaxOptionsVisible"] = value;
            }
        }

        internal bool VoiceVisible
        {
            get
            {
                return Convert.ToBoolean(this["VoiceVisible", true]);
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
                return Convert.ToBoolean(this["FaxAddrExtVisible", true]);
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
                return Convert.ToBoolean(this["SmsAddrExtVisible", true]);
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
                return Convert.ToBoolean(this["GeneralSettingsVisible", true]);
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
                return Convert.ToBoolean(this["SettingsVisible", true]);
            }
            set
            {
                this["SettingsVisible"] = value;
            }
        }

        /// <summary>
        /// The setter caches the enum value itself. Its ToString gives the enum name, so the switch
        /// below matches it even before any save.
        /// </summary>
        internal Microsoft.Office.Core.MsoBarPosition ExplorerTbPosition
        {
            get
            {
                Microsoft.Office.Core.MsoBarPosition retpos = Microsoft.Office.Core.MsoBarPosition.msoBarTop;

                // Accepts both enum names, as written by Save through ToString, and numeric
                // strings. Unknown text keeps msoBarTop.
                switch ( this["ExplorerTbPosition", "msoBarTop"].ToString() )
                {
                    case "msoBarLeft":
                    case "0":
                        retpos = Microsoft.Office.Core.MsoBarPosition.msoBarLeft;
                        break;

                    case "msoBarTop":
                    case "1":
                        retpos = Microsoft.Office.Core.MsoBarPosition.msoBarTop;
                        break;

                    case "msoBarRight":
                    case "2":
                        retpos = Microsoft.Office.Core.MsoBarPosition.msoBarRight;
                        break;

                    case "msoBarBottom":
                    case "3":
                        retpos = Microsoft.Office.Core.MsoBarPosition.msoBarBottom;
                        break;

                    case "msoBarFloating":
                    case "4":
                        retpos = Microsoft.Office.Core.MsoBarPosition.msoBarFloating;
                        break;

                    case "msoBarPopup":
                    case "5":
                        retpos = Microsoft.Office.Core.MsoBarPosition.msoBarPopup;
                        break;

                    case "msoBarMenuBar":
                    case "6":
                        retpos = Microsoft.Office.Core.MsoBarPosition.msoBarMenuBar;
                        break;
                }
                // A number outside the listed cases, such as "7", falls through every case and
                // returns msoBarTop.
                return retpos;
            }
            set
            {
                this["ExplorerTbPosition"] = value;
            }
        }

        internal bool InspectorTbPositionWasSaved
        {
            get
            {
                return Convert.ToBoolean(this["InspectorTbPositionWasSaved", false]);
            }
            set
            {
                this["InspectorTbPositionWasSaved"] = value;
            }
        }

        internal int InspectorTbRowIndex
        {
            get
            {
                return Convert.ToInt32(this["InspectorTbRowIndex", 0]);
            }
            set
            {
                this["InspectorTbRowIndex"] = value;
            }
        }

        internal int InspectorTbWidth
        {
            get
            {
                return Convert.ToInt32(this["InspectorTbWidth", 0]);
            }
            set
            {
                this["InspectorTbWidth"] = value;
            }
        }

        internal int InspectorTbLeft
        {
            get
            {
                return Convert.ToInt32(this["InspectorTbLeft", 0]);
            }
            set
            {
                this["InspectorTbLeft"] = value;
            }
        }

        internal int InspectorTbTop
        {
            get
            {
                return Convert.ToInt32(this["InspectorTbTop", 0]);
            }
            set
            {
                this["InspectorTbTop"] = value;
            }
        }

        internal int InspectorTbHeight
        {
            get
            {
                return Convert.ToInt32(this["InspectorTbHeight", 0]);
            }
            set
            {
                this["InspectorTbHeight"] = value;
            }
        }

        /// <summary>
        /// Unlike ExplorerTbPosition, text that is neither an enum name nor a number makes
        /// Enum.Parse throw to the caller. A number with no defined name, such as "9", parses to an
        /// unnamed enum value.
        /// </summary>
        internal Microsoft.Office.Core.MsoBarPosition InspectorTbPosition
        {
            get
            {
                // The cached value is an MsoBarPosition set in this session, or the enum name
                // (Save writes ToString) or a number read from the registry.
                return (Microsoft.Office.Core.MsoBarPosition) Enum.Parse(typeof(Microsoft.Office.Core.MsoBarPosition), this["InspectorTbPosition", "msoBarTop"].ToString());
            }
            set
            {
                this["InspectorTbPosition"] = value;
            }
        }

        /// <summary>
        /// Defaults to true when the add-in key has no value. A stored "0" turns it off through
        /// LoadSimple's boolean mapping.
        /// </summary>
        internal bool SavePositions
        {
            get
            {
                return Convert.ToBoolean(this["SavePositions", true]);
            }
            set
            {
                this["SavePositions"] = value;
            }
        }

        /// <summary>
        /// Both dialog coordinates default to 200 when nothing is cached.
        /// </summary>
        internal int SettingsTop
        {
            get
            {
                return Convert.ToInt32(this["SettingsTop", 200]);
            }
            set
            {
                this["SettingsTop"] = value;
            }
        }

        internal bool HideBuiltInDialButtons
        {
            get
            {
                return Convert.ToBoolean(this["HideBuiltInDialButtons", false]);
            }
            set
            {
                this["HideBuiltInDialButtons"] = value;
            }
        }

        internal int SettingsLeft
        {
            get
            {
                return Convert.ToInt32(this["SettingsLeft", 200]);
            }
            set
            {
                this["SettingsLeft"] = value;
            }
        }

        /// <summary>
        /// Load always assigns this from the client program key numgrabmaxlen, or 20 when that is
        /// missing, so after a load this getter's own default is not used. The saving handler
        /// writes it back to the user program key.
        /// </summary>
        internal int NumbersMaxLen
        {
            get
            {
                return Convert.ToInt32(this["NumbersMaxLen", 20]);
            }
            set
            {
                this["NumbersMaxLen"] = value;
            }
        }

        /// <summary>
        /// Load fills this the same way from numgrabminlen with 6 as its fallback, and the saving
        /// handler writes it back as well.
        /// </summary>
        internal int NumbersMinLen
        {
            get
            {
                return Convert.ToInt32(this["NumbersMinLen", 6]);
            }
            set
            {
                this["NumbersMinLen"] = value;
            }
        }

        internal int OpenJournalMode
        {
            get
            {
                return Convert.ToInt32(this["OpenJournalMode", 0]);
            }
            set
            {
                this["OpenJournalMode"] = value;
            }
        }

        /// <summary>
        /// Defaults to true. The saving handler reads this flag together with OpenContacts to
        /// decide whether to set notifyincomingoutlook.
        /// </summary>
        internal bool CreateJournalEntries
        {
            get
            {
                return Convert.ToBoolean(this["CreateJournalEntries", true]);
            }
            set
            {
                this["CreateJournalEntries"] = value;
            }
        }

        /// <summary>
        /// An empty string is both the default and the value for "not set".
        /// </summary>
        internal string VoicePrefix
        {
            get
            {
                return Convert.ToString(this["VoicePrefix", ""]);
            }
            set
            {
                this["VoicePrefix"] = value;
            }
        }

        internal int VoicePrefixCut
        {
            get
            {
                return Convert.ToInt32(this["VoicePrefixCut", 0]);
            }
            set
            {
                this["VoicePrefixCut"] = value;
            }
        }

        internal bool OpenJournalEntry
        {
            get
            {
                return Convert.ToBoolean(this["OpenJournalEntry", false]);
            }
            set
            {
                this["OpenJournalEntry"] = value;
            }
        }

        internal bool OpenContacts
        {
            get
            {
                return Convert.ToBoolean(this["OpenContacts", false]);
            }
            set
            {
                this["OpenContacts"] = value;
            }
        }

        internal int OpenContactsMode
        {
            get
            {
                return Convert.ToInt32(this["OpenContactsMode", 0]);
            }
            set
            {
                this["OpenContactsMode"] = value;
            }
        }

        internal bool FindEmailInContactEnabled
        {
            get
            {
                return Convert.ToBoolean(this["FindEmailInContactEnabled", true]);
            }
            set
            {
                this["FindEmailInContactEnabled"] = value;
            }
        }

        /// <summary>
        /// After a load without a stored value, the cache holds FindEmailInContactDefaultColumns:
        /// 30 entries, including 15 telephone columns. This getter's own fallback list has 15
        /// entries without the telephone columns and is only used when nothing usable is cached.
        /// </summary>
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
                // A StringCollection in the cache, set by Load or a setter, is returned as is. A
                // raw registry string is appended to the defaults, so the defaults are always
                // included in that case.
                object oStored = this["FindEmailInContactColumns", scDefaultColumns];
                // The collection returned is the cached instance. A caller's Add or Remove
                // therefore changes the setting without going through the setter and raises no
                // event.
                if (oStored is System.Collections.Specialized.StringCollection)
                {
                    return oStored as System.Collections.Specialized.StringCollection;
                }
                else if (oStored is String)
                {
                    scDefaultColumns.AddRange(oStored.ToString().Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultColumns;
                }
                else
                {
                    return (System.Collections.Specialized.StringCollection)this["FindEmailInContactColumns", scDefaultColumns];
                }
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
                return Convert.ToBoolean(this["FindEmailInAddrBookEnabled", true]);
            }
            set
            {
                this["FindEmailInAddrBookEnabled"] = value;
            }
        }

        /// <summary>
        /// The seven defaults here match FindEmailInAddrBookDefaultColumns, which Load caches when
        /// the add-in key has no value.
        /// </summary>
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
                {
                    return oStored as System.Collections.Specialized.StringCollection;
                }
                else if (oStored is String)
                {
                    scDefaultColumns.AddRange(oStored.ToString().Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultColumns;
                }
                else
                {
                    return (System.Collections.Specialized.StringCollection)this["FindEmailInAddrBookColumns", scDefaultColumns];
                }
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
                return Convert.ToBoolean(this["FindNumberInAddrBookEnabled", true]);
            }
            set
            {
                this["FindNumberInAddrBookEnabled"] = value;
            }
        }

        /// <summary>
        /// The two defaults match FindNumberInAddrBookDefaultColumns.
        /// </summary>
        internal System.Collections.Specialized.StringCollection FindNumberInAddrBookColumns
        {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultColumns = new System.Collections.Specialized.StringCollection();

                scDefaultColumns.Add("MobileTelephoneNumber");
                scDefaultColumns.Add("BusinessTelephoneNumber");

                object oStored = this["FindNumberInAddrBookColumns", scDefaultColumns];
                if (oStored is System.Collections.Specialized.StringCollection)
                {
                    return oStored as System.Collections.Specialized.StringCollection;
                }
                else if (oStored is String)
                {
                    scDefaultColumns.AddRange(oStored.ToString().Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultColumns;
                }
                else
                {
                    return (System.Collections.Specialized.StringCollection)this["FindNumberInAddrBookColumns", scDefaultColumns];
                }
            }
            set
            {
                this["FindNumberInAddrBookColumns"] = value;
            }
        }

        /// <summary>
        /// Builds a new collection on each read, so the instance Load caches is not shared with
        /// later reads of this property.
        /// </summary>
        internal System.Collections.Specialized.StringCollection FindEmailInAddrBookDefaultColumns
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

                return scDefaultColumns;
            }
        }

        internal System.Collections.Specialized.StringCollection FindNumberInAddrBookDefaultColumns
        {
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
                return Convert.ToBoolean(this["UseSimpleNumberComparison", true]);
            }
            set
            {
                this["UseSimpleNumberComparison"] = value;
            }
        }

        /// <summary>
        /// The default is empty, so a raw stored string becomes the whole list. For example "A,B"
        /// gives two folders.
        /// </summary>
        internal System.Collections.Specialized.StringCollection FindEmailContactFolders
        {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultFolders = new System.Collections.Specialized.StringCollection();
                object oStored = this["FindEmailContactFolders", scDefaultFolders];
                if (oStored is System.Collections.Specialized.StringCollection)
                {
                    return oStored as System.Collections.Specialized.StringCollection;
                }
                else if (oStored is String)
                {
                    scDefaultFolders.AddRange(oStored.ToString().Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultFolders;
                }
                else
                {
                    return (System.Collections.Specialized.StringCollection)this["FindEmailContactFolders", scDefaultFolders];
                }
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
                {
                    return oStored as System.Collections.Specialized.StringCollection;
                }
                else if (oStored is String)
                {
                    scDefaultFolders.AddRange(oStored.ToString().Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultFolders;
                }
                else
                {
                    return (System.Collections.Specialized.StringCollection)this["FindNumberContactFolders", scDefaultFolders];
                }
            }
            set
            {
                this["FindNumberContactFolders"] = value;
            }
        }

        /// <summary>
        /// Load does not assign this setting, so it comes from the add-in key through LoadSimple. A
        /// comma string stays cached as a string and is split into a new collection on every read,
        /// so items added to a returned collection are not kept.
        /// </summary>
        internal System.Collections.Specialized.StringCollection NumberCacheContactFolders
        {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultFolders = new System.Collections.Specialized.StringCollection();
                object oStored = this["NumberCacheContactFolders", scDefaultFolders];
                if (oStored is System.Collections.Specialized.StringCollection)
                {
                    return oStored as System.Collections.Specialized.StringCollection;
                }
                else if (oStored is String)
                {
                    scDefaultFolders.AddRange(oStored.ToString().Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultFolders;
                }
                else
                {
                    return (System.Collections.Specialized.StringCollection)this["NumberCacheContactFolders", scDefaultFolders];
                }
            }
            set
            {
                this["NumberCacheContactFolders"] = value;
            }
        }

        /// <summary>
        /// The Vox and Fmsrv string settings are refilled by ReadVoxSettings from the client key
        /// whenever that key holds the value. A value set through a setter is therefore replaced at
        /// the next load if the client key has one.
        /// </summary>
        internal string VoxNumber
        {
            get
            {
                return Convert.ToString(this["VoxNumber", ""]);
            }
            set
            {
                this["VoxNumber"] = value;
            }
        }

        internal string VoxToMyPhone
        {
            get
            {
                return Convert.ToString(this["VoxToMyPhone", ""]);
            }
            set
            {
                this["VoxToMyPhone"] = value;
            }
        }

        /// <summary>
        /// ReadVoxSettings replaces this with a new collection and fills it, so after a load it is
        /// a cached StringCollection and the string branch below is not taken.
        /// </summary>
        internal System.Collections.Specialized.StringCollection VoxAllowed
        {
            get
            {
                System.Collections.Specialized.StringCollection scDefaultNumbers = new System.Collections.Specialized.StringCollection();
                object oStored = this["VoxAllowed", scDefaultNumbers];
                if (oStored is System.Collections.Specialized.StringCollection)
                {
                    return oStored as System.Collections.Specialized.StringCollection;
                }
                else if (oStored is String)
                {
                    scDefaultNumbers.AddRange(oStored.ToString().Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultNumbers;
                }
                else
                {
                    return (System.Collections.Specialized.StringCollection)this["VoxAllowed", scDefaultNumbers];
                }
            }
            set
            {
                this["VoxAllowed"] = value;
            }
        }

        internal string VoxLanguage
        {
            get
            {
                return Convert.ToString(this["VoxLanguage", ""]);
            }
            set
            {
                this["VoxLanguage"] = value;
            }
        }

        internal string VoxProject
        {
            get
            {
                return Convert.ToString(this["VoxProject", ""]);
            }
            set
            {
                this["VoxProject"] = value;
            }
        }

        internal string VoxPin
        {
            get
            {
                return Convert.ToString(this["VoxPin", ""]);
            }
            set
            {
                this["VoxPin"] = value;
            }
        }

        internal string VoxToMyPhoneMsn
        {
            get
            {
                return Convert.ToString(this["VoxToMyPhoneMsn", ""]);
            }
            set
            {
                this["VoxToMyPhoneMsn"] = value;
            }
        }

        internal string VoxMwi
        {
            get
            {
                return Convert.ToString(this["VoxMwi", ""]);
            }
            set
            {
                this["VoxMwi"] = value;
            }
        }

        /// <summary>
        /// The first read in Load goes through LoadSimple. After a Save has written FmsrvServer
        /// under the add-in key, that stored value fills the setting and the client key's fmsname
        /// is no longer consulted.
        /// </summary>
        internal string FmsrvServer
        {
            get
            {
                return Convert.ToString(this["FmsrvServer", ""]);
            }
            set
            {
                this["FmsrvServer"] = value;
            }
        }

        /// <summary>
        /// Empty means "not set". Load and ReadFmsrvConnection fill it from fmsport, or with "3216"
        /// when the client key exists without that value.
        /// </summary>
        internal string FmsrvPort
        {
            get
            {
                return Convert.ToString(this["FmsrvPort", ""]);
            }
            set
            {
                this["FmsrvPort"] = value;
            }
        }

        internal string FmsrvCfgSet
        {
            get
            {
                return Convert.ToString(this["FmsrvCfgSet", ""]);
            }
            set
            {
                this["FmsrvCfgSet"] = value;
            }
        }

        internal string FmsrvInfoComp
        {
            get
            {
                return Convert.ToString(this["FmsrvInfoComp", ""]);
            }
            set
            {
                this["FmsrvInfoComp"] = value;
            }
        }

        internal string FmsrvVoiceGwComp
        {
            get
            {
                return Convert.ToString(this["FmsrvVoiceGwComp", ""]);
            }
            set
            {
                this["FmsrvVoiceGwComp"] = value;
            }
        }

        internal string FmsrvVoiceComp
        {
            get
            {
                return Convert.ToString(this["FmsrvVoiceComp", ""]);
            }
            set
            {
                this["FmsrvVoiceComp"] = value;
            }
        }

        internal string VoxPhoneNumber
        {
            get
            {
                return Convert.ToString(this["VoxPhoneNumber", ""]);
            }
            set
            {
                this["VoxPhoneNumber"] = value;
            }
        }

        internal string FaxNumber
        {
            get
            {
                return Convert.ToString(this["FaxNumber", ""]);
            }
            set
            {
                this["FaxNumber"] = value;
            }
        }

        /// <summary>
        /// ReadFaxSettings assigns this on every load that gets that far, so the false default here
        /// applies only when that step fails before it.
        /// </summary>
        internal bool FaxPreviewBeforeSend
        {
            get
            {
                return Convert.ToBoolean(this["FaxPreviewBeforeSend", false]);
            }
            set
            {
                this["FaxPreviewBeforeSend"] = value;
            }
        }

        internal string SmsNumber
        {
            get
            {
                return Convert.ToString(this["SmsNumber", ""]);
            }
            set
            {
                this["SmsNumber"] = value;
            }
        }

        internal int SmsMaxParts
        {
            get
            {
                // Default is the string "1"; Convert.ToInt32 parses it to 1.
                return Convert.ToInt32(this["SmsMaxParts", "1"]);
            }
            set
            {
                this["SmsMaxParts"] = value;
            }
        }

        internal string UserId
        {
            get
            {
                return Convert.ToString(this["UserId", ""]);
            }
            set
            {
                this["UserId"] = value;
            }
        }

        internal string VoxLogCall
        {
            get
            {
                return Convert.ToString(this["VoxLogCall", ""]);
            }
            set
            {
                this["VoxLogCall"] = value;
            }
        }

        internal string VoxCallerNumberReporting
        {
            get
            {
                return Convert.ToString(this["VoxCallerNumberReporting", ""]);
            }
            set
            {
                this["VoxCallerNumberReporting"] = value;
            }
        }

        internal string VoxEnableCalendarReporting
        {
            get
            {
                return Convert.ToString(this["VoxEnableCalendarReporting", ""]);
            }
            set
            {
                this["VoxEnableCalendarReporting"] = value;
            }
        }

        internal string VoxMwiMode
        {
            get
            {
                return Convert.ToString(this["VoxMwiMode", ""]);
            }
            set
            {
                this["VoxMwiMode"] = value;
            }
        }

        /// <summary>
        /// ReadFaxSettings fills the four tag strings from the address-extension key with the same
        /// defaults, and the saving handler writes them back there.
        /// </summary>
        internal string AddrExtFaxPrefix
        {
            get
            {
                return Convert.ToString(this["AddrExtFaxPrefix", "[FAX:"]);
            }
            set
            {
                this["AddrExtFaxPrefix"] = value;
            }
        }

        internal string AddrExtFaxPostfix
        {
            get
            {
                return Convert.ToString(this["AddrExtFaxPostfix", "]"]);
            }
            set
            {
                this["AddrExtFaxPostfix"] = value;
            }
        }

        internal string AddrExtSmsPrefix
        {
            get
            {
                return Convert.ToString(this["AddrExtSmsPrefix", "[SMS:"]);
            }
            set
            {
                this["AddrExtSmsPrefix"] = value;
            }
        }

        internal string AddrExtSmsPostfix
        {
            get
            {
                return Convert.ToString(this["AddrExtSmsPostfix", "]"]);
            }
            set
            {
                this["AddrExtSmsPostfix"] = value;
            }
        }

        /// <summary>
        /// Load normally replaces this with the list from the address-extension key, or with that
        /// step's own nine-entry default string. The ten entries here are only seen when that key
        /// exists in neither hive or the fax read failed before reaching it.
        /// </summary>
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
                // "004917" appears twice in the defaults; callers see the duplicate.
                scDefaultStrings.Add("004917");
                scDefaultStrings.Add("015");
                scDefaultStrings.Add("016");
                scDefaultStrings.Add("017");
                object oStored = this["AddrExtSmsStarts", scDefaultStrings];
                // Unlike the column lists, a stored string replaces the defaults entirely, and
                // empty items are kept. For example "015," gives "015" and "".
                if (oStored is String)
                {
                    string[] resultStringArray = oStored.ToString().Split(",".ToCharArray());
                    scDefaultStrings = new System.Collections.Specialized.StringCollection();
                    foreach (string st in resultStringArray)
                    {
                        scDefaultStrings.Add(st);
                    }
                    
                }
                else if (oStored is System.Collections.Specialized.StringCollection)
                {
                    return (System.Collections.Specialized.StringCollection) oStored;

                }

               // Also reached with the defaults when the cached object is neither a string nor a
               // collection, for example an int from a REG_DWORD.
               return scDefaultStrings;
            }
            set
            {
                this["AddrExtSmsStarts"] = value;
            }
        }

        /// <summary>
        /// Set together with AddrExtSmsEnabled from a single registry flag, so the two only differ
        /// when code sets them separately during a session.
        /// </summary>
        internal bool AddrExtFaxEnabled
        {
            get
            {
                return Convert.ToBoolean(this["AddrExtFaxEnabled", true]);
            }
            set
            {
                this["AddrExtFaxEnabled"] = value;
            }
        }

        internal bool AddrExtSmsEnabled
        {
            get
            {
                return Convert.ToBoolean(this["AddrExtSmsEnabled", true]);
            }
            set
            {
                this["AddrExtSmsEnabled"] = value;
            }
        }

        /// <summary>
        /// Nothing in Load assigns this setting. It comes from the add-in key through LoadSimple,
        /// or defaults to true.
        /// </summary>
        internal bool AddrExtInTheCloud
        {
            get
            {
                return Convert.ToBoolean(this["AddrExtInTheCloud", true]);
            }
            set
            {
                this["AddrExtInTheCloud"] = value;
            }
        }

        internal bool FindNumberInContactEnabled
        {
            get
            {
                return Convert.ToBoolean(this["FindNumberInContactEnabled", true]);
            }
            set
            {
                this["FindNumberInContactEnabled"] = value;
            }
        }

        /// <summary>
        /// The fifteen defaults are the same as FindNumberInContactDefaultColumns, which Load
        /// caches when no value is stored.
        /// </summary>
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
                {
                    return oStored as System.Collections.Specialized.StringCollection;
                }
                else if (oStored is String)
                {
                    scDefaultColumns.AddRange(oStored.ToString().Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    return scDefaultColumns;
                }
                else
                {
                    return (System.Collections.Specialized.StringCollection)this["FindNumberInContactColumns", scDefaultColumns];
                }
            }
            set
            {
                this["FindNumberInContactColumns"] = value;
            }
        }

        /// <summary>
        /// Thirty entries, which include both the email and the number contact defaults. Load
        /// caches this list for FindEmailInContactColumns when the add-in key has no value.
        /// </summary>
        internal System.Collections.Specialized.StringCollection FindEmailInContactDefaultColumns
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

        internal System.Collections.Specialized.StringCollection FindNumberInContactDefaultColumns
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
                return scDefaultColumns;
            }
        }

        /// <summary>
        /// Both NoAutoFindEmail flags default to true, so they read as set until a "0" is stored.
        /// </summary>
        internal bool NoAutoFindEmailExplorer
        {
            get
            {
                return Convert.ToBoolean(this["NoAutoFindEmailExplorer", true]);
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
                return Convert.ToBoolean(this["NoAutoFindEmailInspector", true]);
            }
            set
            {
                this["NoAutoFindEmailInspector"] = value;
            }
        }

        /// <summary>
        /// Returned as text without any check that it names a known level.
        /// </summary>
        internal string LogLevel
        {
            get
            {
                return Convert.ToString(this["LogLevel", "Debug"]);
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
                return Convert.ToInt32(this["ReturnNameFormat", 0]);
            }
            set
            {
                this["ReturnNameFormat"] = value;
            }
        }



        /// <summary>
        /// Cached read with lazy load. The first access triggers Load unless a load is already
        /// running, which stops re-entry while Load itself reads properties such as FmsrvServer. A
        /// key seen before is served from the dictionary; a stored null falls back to the caller's
        /// default instead of being returned.
        /// </summary>
        private object this[string settingname, object defaultvalue]
        {
            get
            {
                if (!m_bLoaded && !m_bLoading)
                {
                    Load();
                }
                if (m_dicSettings.ContainsKey(settingname))
                {
                    // Null is only cached when a setter assigned null. A miss never caches null,
                    // because LoadSimple returns the default and every property passes a non-null
                    // default.
                    if (m_dicSettings[settingname] == null)
                    {
                        return defaultvalue;
                    }
                    return m_dicSettings[settingname];
                }
                // A miss is read from the registry once and cached, so a later change in the
                // registry is not seen until Reload. The cached value is the raw registry object,
                // which is why callers convert it, for example the string "0" or "1" for booleans
                // and a comma string for collections.
                m_dicSettings[settingname] = LoadSimple(settingname, defaultvalue);
                if (m_dicSettings[settingname] == null)
                {
                    return defaultvalue;
                }
                return m_dicSettings[settingname];
            }
        }

        /// <summary>
        /// Write-only indexer used by every property setter. Change events fire only after a
        /// completed load, so the assignments Load makes while m_bLoading is set raise no
        /// SettingChanging or PropertyChanged. Assigning null marks the value for deletion in Save.
        /// </summary>
        private object this[string settingname]
        {
            set
            {
                // SettingChanging fires before the value is stored and PropertyChanged after it.
                // The Cancel flag in the arguments is not read, so the assignment proceeds
                // whatever a handler sets.
                if ((SettingChanging != null) && m_bLoaded)
                {
                    SettingChanging(this, new System.Configuration.SettingChangingEventArgs(settingname, base.GetType().ToString(), settingname, value, false));
                }
                // Stored as given, with no type check. A later getter converts exactly the object
                // the setter put in.
                m_dicSettings[settingname] = value;
                if ((PropertyChanged != null) && m_bLoaded)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(settingname));
                }
            }
        }


        /// <summary>
        /// Custom delegate types with the same signatures as the standard handlers for these
        /// argument types. The constructor binds this class's own handlers to them.
        /// </summary>
        internal delegate void PropertyChangedDelegate(object sender, System.ComponentModel.PropertyChangedEventArgs e);
        internal delegate void SettingChangingDelegate(object sender, System.Configuration.SettingChangingEventArgs e);
        internal delegate void SettingsLoadedDelegate(object sender, System.Configuration.SettingsLoadedEventArgs e);
        internal delegate void SettingsSavingDelegate(object sender, System.ComponentModel.CancelEventArgs e);
       
        

        #region 64 bit
        private static bool bIs64Initialized=false;
        private static bool bIs64Bit=false;
        /// <summary>
        /// Detected once from pointer size: 4 bytes means a 32-bit process, 8 bytes a 64-bit one.
        /// This is the process bitness, not that of Windows. The result selects the Wow6432Node
        /// machine paths.
        /// </summary>
        internal static bool Is64Bit
        {
            get
            {
                // The static flag makes the check run once per process, and every instance shares
                // the result.
                if (!bIs64Initialized)
                {
                    bIs64Initialized = true;
                    // A pointer size of 4 leaves false; 8 sets true. Any other size keeps false.
                    if (System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.IntPtr)) == 4)
                    {
                        bIs64Bit = false;
                    }
                    else if (System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.IntPtr)) == 8)
                    {
                        bIs64Bit = true;
                    }
                }
                return bIs64Bit;
            }
        }
        #endregion


        internal string UserName
        {
            get
            {
                // Once a stored user name has been found, later reads return the cached
                // m_sUserName without touching the registry.
                if (!m_bAllreadyGotUserName)
                {
                    object o = null;
                    try
                    {
                        m_sUserName = String.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);

                        // Read username from registry
                        o = Registry.GetValue(sHkcuKeyClientProgram, "cfgpw", null);
                        bool bcfgpw = false;
                        // A user value other than "1" stops the search: the machine keys are not
                        // read, so the user setting overrides them.
                        if (o != null)
                        {
                            if (o.ToString() == "1")
                            {
                                bcfgpw = true;
                            }
                        }
                        else
                        {
                            // A literal machine path is used here, not the sHklmKeyClientProgram
                            // field, so Load's Wow6432Node switch does not affect it.
                            o = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Priroza\\fomclient\\program", "cfgpw", null);
                        }

                        // A user value that is not "1" reaches this check again with the same
                        // result, because o still holds it.
                        if (o != null)
                        {
                            if (o.ToString() == "1")
                            {
                                bcfgpw = true;
                            }
                        }
                        else
                        {
                            // The Wow6432Node machine key is read only in a 64-bit process, and
                            // only when neither the user key nor the plain machine key has the
                            // value.
                            if (Settings.Is64Bit)
                            {
                                o = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Priroza\\fomclient\\program", "cfgpw", null);
                            }
                        }
                        if (o != null)
                        {
                            if (o.ToString() == "1")
                            {
                                bcfgpw = true;
                            }
                        }
                        // Without cfgpw "1" the flag stays false, so the whole lookup repeats on
                        // each access and returns the Windows domain and user name.
                        if (bcfgpw)
                        {
                            o = Registry.GetValue(sHkcuKeyClient, "username", null);
                            if (o != null)
                            {
                                m_bAllreadyGotUserName = true;
                                // An empty stored name still counts as found but keeps the Windows
                                // name.
                                if (!String.IsNullOrEmpty(o.ToString()))
                                {
                                    m_sUserName = o.ToString();
                                }
                            }
                            else
                            {
                                // Reached only when the user hive lacks the value; the checks
                                // below then see the machine value.
                                o = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Priroza\\fomclient", "username", null);
                            }
                            if (o != null)
                            {
                                m_bAllreadyGotUserName = true;
                                if (!String.IsNullOrEmpty(o.ToString()))
                                {
                                    m_sUserName = o.ToString();
                                }
                            }
                            else
                            {
                                if (Settings.Is64Bit)
                                {
                                    o = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Priroza\\fomclient", "username", null);
                                }
                            }
                            if (o != null)
                            {
                                m_bAllreadyGotUserName = true;
                                if (!String.IsNullOrEmpty(o.ToString()))
                                {
                                    m_sUserName = o.ToString();
                                }
                            }
                        }
                    }
                    catch
                    {
                        // On an exception the lookup is retried on the next access; m_sUserName
                        // holds whatever was set before the failure.
                        m_bAllreadyGotUserName = false;
                    }
                }

                return m_sUserName;
            }
        }

        /// <summary>
        /// Holds the Windows account or the stored name. It is only meaningful after the UserName
        /// getter has run.
        /// </summary>
        private string m_sUserName;

        /// <summary>
        /// Set only when a stored user name was found. It decides whether UserName repeats its
        /// registry lookup.
        /// </summary>
        private bool m_bAllreadyGotUserName = false;

        /// <summary>
        /// Populates the cache from several registry locations. m_bLoading keeps the indexer from
        /// calling Load again while the properties used here are read. m_bLoaded is set only when
        /// every step succeeds. On an exception it stays false, so the next property read retries
        /// the whole load.
        /// </summary>
        internal void Load()
        {
            // Start and end are logged at Info level whenever the global log exists.
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Info, "Load Settings - Start");
            }
            object o = null;
            // Set before the first property read below, since FmsrvServer's getter goes through
            // the indexer and would otherwise start Load again.
            m_bLoading = true;

            try
            {
                try
                {
                    // Server, port and configuration set are only filled when still empty. A value
                    // already cached, including one set by code, is never overwritten here.
                    if (String.IsNullOrEmpty(FmsrvServer))
                    {
                        o = Registry.GetValue(sHkcuKeyClient, "fmsname", null);
                        // Both a missing value and an empty string in the user hive fall through
                        // to the machine key.
                        if (o == null)
                        {
                            o = Registry.GetValue(sHklmKeyClient, "fmsname", null);
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(o.ToString()))
                            {
                                o = Registry.GetValue(sHklmKeyClient, "fmsname", null);
                            }
                        }
                        if (o != null)
                        {
                            // Goes through the setter. On the first load m_bLoaded is false, so no
                            // change events fire.
                            FmsrvServer = o.ToString();
                        }
                    }

                    if (String.IsNullOrEmpty(FmsrvPort))
                    {
                        // With "3216" as the GetValue default, o is only null if the key itself is
                        // missing. A missing value yields "3216" from the user hive, so the
                        // machine key is only consulted when the user value is present but empty.
                        o = Registry.GetValue(sHkcuKeyClient, "fmsport", "3216");
                        if (o == null)
                        {
                            o = Registry.GetValue(sHklmKeyClient, "fmsport", "3216");
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(o.ToString()))
                            {
                                o = Registry.GetValue(sHklmKeyClient, "fmsport", "3216");
                            }
                        }
                        if (o != null)
                        {
                            FmsrvPort = o.ToString();
                        }
                    }

                    if (String.IsNullOrEmpty(FmsrvCfgSet))
                    {
                        o = Registry.GetValue(sHkcuKeyClient, "configurationset", null);
                        if (o == null)
                        {
                            o = Registry.GetValue(sHklmKeyClient, "configurationset", null);
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(o.ToString()))
                            {
                                o = Registry.GetValue(sHklmKeyClient, "configurationset", null);
                            }
                        }
                        if (o != null)
                        {
                            FmsrvCfgSet = o.ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception,
                                                        "Read Fmsrv settings:\n" +
                                                        ex.Message + "\n" +
                                                        ex.InnerException + "\n" +
                                                        ex.StackTrace + "\n" +
                                                        ex.Source);
                    }
                }
                // The machine program path is switched to the Wow6432Node view whenever the
                // process is 64-bit. The field keeps the new path for the rest of the instance's
                // life.
                if (Settings.Is64Bit)
                {
                    // Only this program path is switched here. The user program path keeps its
                    // fixed value.
                    sHklmKeyClientProgram = "HKEY_LOCAL_MACHINE\\Software\\Wow6432Node\\Priroza\\fomclient\\program";
                }
                object oMaxLen = null;
                try
                {
                    // Read from the user program key first, then from the machine one. A failure
                    // in either read is swallowed and leaves oMaxLen null.
                    oMaxLen = Registry.GetValue(sHkcuKeyClientProgram, "numgrabmaxlen", null);
                    if (oMaxLen == null)
                    {
                        oMaxLen = Registry.GetValue(sHklmKeyClientProgram, "numgrabmaxlen", null);
                    }
                }
                catch
                {
                }

                if (oMaxLen == null)
                {
                    // The fallback is written into the cache, so a later Save persists 20 even
                    // though the registry had no value.
                    NumbersMaxLen = 20;
                }
                else
                {
                    // Convert.ToInt32 on a non-numeric registry string throws. That lands in the
                    // outer catch, leaves m_bLoaded false and skips the remaining load steps.
                    NumbersMaxLen = Convert.ToInt32(oMaxLen);
                }

                object oMinLen = null;
                try
                {
                    oMinLen = Registry.GetValue(sHkcuKeyClientProgram, "numgrabminlen", null);
                    if (oMinLen == null)
                    {
                        oMinLen = Registry.GetValue(sHklmKeyClientProgram, "numgrabminlen", null);
                    }
                }
                catch
                {
                }

                if (oMinLen == null)
                {
                    NumbersMinLen = 6;
                }
                else
                {
                    NumbersMinLen = Convert.ToInt32(oMinLen);
                }
                // Fax then voice settings; each catches its own exceptions and returns false, so
                // neither aborts Load.
                ReadFaxSettings();
                ReadVoxSettings();


                // The user key is preferred; the machine key is only used when no user add-in key
                // exists. There is no Wow6432Node fallback here, unlike LoadSimple.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(sHkcuKeyClientOutlAddin);
                // GetValue on this key returns null for a missing value, which selects the default
                // branch for each list.
                if (key == null)
                    key = Registry.LocalMachine.OpenSubKey(sHklmKeyClientOutlAddin);

                // Without either key (a fresh profile) the lists below take their defaults and the
                // load completes.


                o = (key == null) ? null : key.GetValue("FindNumberInContactColumns");
                // Each list goes through its setter, so after a successful load the getters find a
                // StringCollection and return it directly.
                if (o == null)
                {
                    FindNumberInContactColumns = FindNumberInContactDefaultColumns;
                }
                else
                {
                    // Split without RemoveEmptyEntries keeps empty items. For example "A,,B" gives
                    // three entries and "" gives one empty entry. The property getters instead
                    // drop empty items when they see a raw string.
                    string[] ra = o.ToString().Split(",".ToCharArray());
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string s in ra)
                    {
                        sc.Add(s);
                    }
                    // Replaces any collection cached before, so a reload picks up a changed
                    // registry list.
                    FindNumberInContactColumns = sc;
                }

                o = (key == null) ? null : key.GetValue("FindNumberInAddrBookColumns");
                if (o == null)
                {
                    FindNumberInAddrBookColumns = FindNumberInAddrBookDefaultColumns;
                }
                else
                {
                    string[] ra = o.ToString().Split(",".ToCharArray());
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string s in ra)
                    {
                        sc.Add(s);
                    }
                    FindNumberInAddrBookColumns = sc;
                }

                o = (key == null) ? null : key.GetValue("FindEmailInAddrBookColumns");
                if (o == null)
                {
                    FindEmailInAddrBookColumns = FindEmailInAddrBookDefaultColumns;
                }
                else
                {
                    string[] ra = o.ToString().Split(",".ToCharArray());
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string s in ra)
                    {
                        sc.Add(s);
                    }
                    FindEmailInAddrBookColumns = sc;
                }

                o = (key == null) ? null : key.GetValue("FindEmailInContactColumns");
                if (o == null)
                {
                    FindEmailInContactColumns = FindEmailInContactDefaultColumns;
                }
                else
                {
                    string[] ra = o.ToString().Split(",".ToCharArray());
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string s in ra)
                    {
                        sc.Add(s);
                    }
                    FindEmailInContactColumns = sc;
                }
                o = (key == null) ? null : key.GetValue("FindNumberContactFolders");
                if (o == null)
                {
                    // No stored folder list means an empty collection, which is cached, so the
                    // registry is not queried per access.
                    FindNumberContactFolders = new System.Collections.Specialized.StringCollection();
                }
                else
                {
                    string[] ra = o.ToString().Split(",".ToCharArray());
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string s in ra)
                    {
                        sc.Add(s);
                    }
                    FindNumberContactFolders = sc;
                }

                o = (key == null) ? null : key.GetValue("FindEmailContactFolders");
                if (o == null)
                {
                    // An empty collection is cached here as well, so the getter never falls back
                    // to LoadSimple for this setting.
                    FindEmailContactFolders = new System.Collections.Specialized.StringCollection();
                }
                else
                {
                    string[] ra = o.ToString().Split(",".ToCharArray());
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string s in ra)
                    {
                        sc.Add(s);
                    }
                    FindEmailContactFolders = sc;
                }
                // Set before the event so handlers that read settings are served from the cache
                // instead of re-entering Load.
                m_bLoaded = true;
                if (SettingsLoaded != null)
                {
                    // Passes null as the event arguments; handlers must not dereference e.
                    SettingsLoaded(this, null);
                }

            }
            catch (Exception e)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                                                    "Load settings:\n" +
                                                    e.Message + "\n" +
                                                    e.InnerException + "\n" +
                                                    e.StackTrace + "\n" +
                                                    e.Source);
                }
                // Also reached when a number-length value cannot be converted. In that case none
                // of the fax, voice or list steps after it have run.
                m_bLoaded = false;
            }
            // Cleared on both paths, because the catch above swallows every exception from the
            // load steps.
            m_bLoading = false;
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Info, "Load Settings - End");
            }
        }

        /// <summary>
        /// Writes every cached entry as a string value under the user add-in key. The
        /// SettingsSaving handlers run first and write to other keys. The cancel flag they could
        /// set is not checked here.
        /// </summary>
        internal void Save()
        {
            // If no load has happened yet, the handler's property reads below start Load before
            // the cache is written.
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Info, "Save Settings - Start");
            }
            // Inform event handler that save settings process has started
            if (SettingsSaving != null)
            {
                // The handler writes its own keys before the add-in key is touched, so those keys
                // are updated even if the writes below fail.
                SettingsSaving(this, new System.ComponentModel.CancelEventArgs(false));
            }

            try
            {
                // CreateSubKey opens or creates the key with write access, so the first save of a
                // user also works when only machine keys exist.
                RegistryKey key = Registry.CurrentUser.CreateSubKey(sHkcuKeyClientOutlAddin);
                // When no key is returned the method leaves without writing anything and without
                // the end log entry.
                if (key == null)
                {
                    return;
                }

                // Every cached entry is written, including defaults cached by earlier reads and
                // client-key values filled by Load. Those copies then take part in later
                // LoadSimple reads.
                foreach (KeyValuePair<string, object> kvp in m_dicSettings)
                {
                    // An entry with an empty name is not written. SetValue with an empty name
                    // would target the key's unnamed default value.
                    if (!String.IsNullOrEmpty(kvp.Key))
                    {
                        if (kvp.Value == null)
                        {
                            try
                            {
                                // A null entry removes the registry value. The exception from a
                                // missing value is swallowed because nothing needs removing.
                                key.DeleteValue(kvp.Key);
                            }
                            catch
                            {
                            }
                            continue;
                        }
                        if (kvp.Value is string)
                        {
                            // Strings are written as REG_SZ. A setting first read as a REG_DWORD
                            // is cached as an int and so turns into a string value after a save.
                            key.SetValue(kvp.Key, kvp.Value);
                        }
                        else if (kvp.Value is bool)
                        {
                            // Booleans become "0" or "1", the form LoadSimple maps back to bool.
                            key.SetValue(kvp.Key, (bool)kvp.Value ? "1" : "0");
                        }
                        else if (kvp.Value is int)
                        {
                            // Ints are saved as strings. Convert.ToInt32 in the getters parses
                            // them back, for example "20" to 20.
                            key.SetValue(kvp.Key, kvp.Value.ToString());
                        }
                        else if (kvp.Value is System.Collections.Specialized.StringCollection)
                        {
                            // The array is sized from the collection's Count, so CopyTo fills it
                            // exactly.
                            string[] saArray = new string[(kvp.Value as System.Collections.Specialized.StringCollection).Count];
                            (kvp.Value as System.Collections.Specialized.StringCollection).CopyTo(saArray, 0);
                            // Collections are joined with commas, for example {"A","B"} to "A,B".
                            // An entry containing a comma will split into two on the next load.
                            key.SetValue(kvp.Key, String.Join(",", saArray));
                        }
                        else
                        {
                            // Any other type, such as an MsoBarPosition, is saved by ToString,
                            // which gives the enum name, for example "msoBarTop".
                            // ExplorerTbPosition's getter accepts those names.
                            key.SetValue(kvp.Key, kvp.Value.ToString());
                        }
                    }
                }
                // Logged only when every entry was written without an exception.
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Info, "Save Settings - End");
                }
            }
            catch (Exception e)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                                                    "Load settings:\n" +
                                                    e.Message + "\n" +
                                                    e.InnerException + "\n" +
                                                    e.StackTrace + "\n" +
                                                    e.Source);
                }
                // After a failed save the next property read reloads from the registry, replacing
                // unsaved cached values.
                m_bLoaded = false;
            }

        }

        /// <summary>
        /// Copies connection, voice, fax and SMS numbers from the client key into the cache. Each
        /// value only overwrites its setting when it exists in the user or machine hive. Returns
        /// true only when a voice phone number is known, and false on any exception.
        /// </summary>
        internal bool ReadVoxSettings()
        {
            // Logged at Verbose level only when the global log exists.
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "Read Voxsettings: start");
            }
            // Switches the machine client path to the Wow6432Node view for 64-bit processes before
            // GetClientValue and ReadFmsrvConnection use it.
            if (Settings.Is64Bit)
            {
                sHklmKeyClient = "HKEY_LOCAL_MACHINE\\Software\\Wow6432Node\\Priroza\\fomclient";
            }
            object o = null;
            try
            {
                // Inside Load the connection values are usually filled already, so only
                // still-empty ones are looked up again, now under the possibly switched machine
                // path.
                ReadFmsrvConnection();

                // Each present value overwrites its setting unconditionally, whether or not it is
                // empty. A missing value leaves the cached setting as it was.
                o = GetClientValue("voicegwcomp");
                if (o != null)
                {
                    FmsrvVoiceGwComp = o.ToString();
                }

                o = GetClientValue("voicecomp");
                if (o != null)
                {
                    FmsrvVoiceComp = o.ToString();
                }

                o = GetClientValue("infocomp");
                if (o != null)
                {
                    FmsrvInfoComp = o.ToString();
                }

                o = GetClientValue("voicebox");
                if (o != null)
                {
                    VoxNumber = o.ToString();
                }

                o = GetClientValue("tomyphonenumber");
                if (o != null)
                {
                    VoxToMyPhone = o.ToString();
                }

                o = GetClientValue("tomyphonemsn");
                if (o != null)
                {
                    VoxToMyPhoneMsn = o.ToString();
                }

                o = GetClientValue("phonenumber");
                if (o != null)
                {
                    VoxPhoneNumber = o.ToString();
                }

                o = GetClientValue("pin");
                if (o != null)
                {
                    VoxPin = o.ToString();
                }

                o = GetClientValue("voiceproj");
                if (o != null)
                {
                    VoxProject = o.ToString();
                }

                o = GetClientValue("voicelang");
                if (o != null)
                {
                    VoxLanguage = o.ToString();
                }

                o = GetClientValue("mwinmb");
                if (o != null)
                {
                    VoxMwi = o.ToString();
                }

                // The allowed list is rebuilt on each read. Up to three values allowednmb1..3 are
                // appended in order, and missing ones are skipped, not kept as gaps.
                VoxAllowed = new System.Collections.Specialized.StringCollection();
                // If called outside Load before any load, the first property read in this method
                // runs a full Load, which itself calls ReadVoxSettings once.
                o = GetClientValue("allowednmb1");
                if (o != null)
                {
                    // Adds to the collection the getter returns. The getter returns the cached
                    // instance, so the assignment above must happen first for these items to
                    // persist.
                    VoxAllowed.Add(o.ToString());
                }
                o = GetClientValue("allowednmb2");
                if (o != null)
                {
                    VoxAllowed.Add(o.ToString());
                }
                o = GetClientValue("allowednmb3");
                if (o != null)
                {
                    VoxAllowed.Add(o.ToString());
                }

                // Fax and SMS numbers come from the same client key as the voice values.
                o = GetClientValue("faxnumber");
                if (o != null)
                {
                    FaxNumber = o.ToString();
                }

                o = GetClientValue("smsnumber");
                if (o != null)
                {
                    SmsNumber = o.ToString();
                }

                o = GetClientValue("smsmaxparts");
                if (o != null)
                {
                    int iMaxParts = 1;
                    // A non-numeric value, for example "two", falls back to 1 part; a missing
                    // value leaves the cached setting unchanged.
                    if (Int32.TryParse(o.ToString(), out iMaxParts))
                    {
                        // For example "3" gives 3 parts. The int goes through the setter and Save
                        // writes it back as "3".
                        SmsMaxParts = iMaxParts;
                    }
                    else
                    {
                        SmsMaxParts = 1;
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the allowed list is cleared so a partly filled list is not kept.
                VoxAllowed = new System.Collections.Specialized.StringCollection();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                                                    "Read Voxsettings:\n" +
                                                    e.Message + "\n" +
                                                    e.InnerException + "\n" +
                                                    e.StackTrace + "\n" +
                                                    e.Source);
                }
                // Settings assigned before the exception keep their new values. Only the allowed
                // list is reset.
                return false;
            }
            return !String.IsNullOrEmpty(VoxPhoneNumber);
        }

        /// <summary>
        /// Reads address-extension tags and the fax preview flag from their own keys, user hive
        /// first. Returns false only when an exception escapes; a failure in the connection part is
        /// logged and reading continues.
        /// </summary>
        internal bool ReadFaxSettings()
        {
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "Read Faxsettings: start");
            }
            try
            {
                // The inner try keeps a connection failure from skipping the fax and
                // address-extension reads below.
                try
                {
                    ReadFmsrvConnection();
                }
                catch (Exception ex)
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception,
                                                        "Read Fax Fmsrv settings:\n" +
                                                        ex.Message + "\n" +
                                                        ex.InnerException + "\n" +
                                                        ex.StackTrace + "\n" +
                                                        ex.Source);
                    }
                }

                // The user-hive key is opened read-only, which suffices because this path only
                // reads values.
                RegistryKey addrExtKey = Registry.CurrentUser.OpenSubKey(sHkcuAddrExt);
                // The 64-bit machine path is set on this field and kept for later reads and saves.
                if (Settings.Is64Bit)
                {
                    // The field keeps the switched path for the saving handler, which opens the
                    // same machine key for writing.
                    sHklmAddrExt = "SOFTWARE\\Wow6432Node\\Priroza\\AddrExt";
                }
                if (addrExtKey == null)
                {
                    addrExtKey = Registry.LocalMachine.OpenSubKey(sHklmAddrExt);
                }
                if (addrExtKey != null)
                {
                    // One machine switch enables both SMS and fax tags. Any value above 0 counts
                    // as active, and a missing value defaults to 1, which means enabled.
                    object o = addrExtKey.GetValue("AddrExtAktiv", 1);
                    if (o != null)
                    {
                        // For example a DWORD 0 turns both tags off and a string "2" turns both
                        // on. Text such as "x" makes Convert.ToInt32 throw into the outer catch,
                        // which skips the remaining fax reads.
                        AddrExtSmsEnabled = Convert.ToInt32(o) > 0;
                        AddrExtFaxEnabled = Convert.ToInt32(o) > 0;
                    }

                    // GetValue with a non-null default never returns null, so these assignments
                    // always happen when the key exists.
                    o = addrExtKey.GetValue("FaxPostfix", "]");
                    if (o != null)
                    {
                        AddrExtFaxPostfix = o.ToString();
                    }

                    o = addrExtKey.GetValue("FaxPrefix", "[FAX:");
                    if (o != null)
                    {
                        AddrExtFaxPrefix = o.ToString();
                    }

                    // The default list is used when the value is missing. It is written into the
                    // cache even when it matches the built-in defaults.
                    o = addrExtKey.GetValue("SMSNumbers", "+4915,+4916,+4917,004915,004916,004917,015,016,017");
                    if (o != null)
                    {
                        // A new collection is assigned first because Add goes to the instance the
                        // getter returns from the cache.
                        AddrExtSmsStarts = new System.Collections.Specialized.StringCollection();
                        // Split keeps empty items. For example "015,,016" gives three entries, one
                        // of them empty.
                        string[] ra = o.ToString().Split(",".ToCharArray());
                        foreach (string s in ra)
                        {
                            AddrExtSmsStarts.Add(s);
                        }
                    }

                    o = addrExtKey.GetValue("SmsPostfix", "]");
                    if (o != null)
                    {
                        AddrExtSmsPostfix = o.ToString();
                    }

                    o = addrExtKey.GetValue("SmsPrefix", "[SMS:");
                    if (o != null)
                    {
                        AddrExtSmsPrefix = o.ToString();
                    }
                }

                // As with the address-extension key, a user key that exists is taken first.
                RegistryKey faxKey = Registry.CurrentUser.OpenSubKey(sHkcuFaxclient);
                if (Settings.Is64Bit)
                {
                    sHklmFaxclient = "SOFTWARE\\Wow6432Node\\Priroza\\FaxClient";
                }
                if (faxKey == null)
                {
                    faxKey = Registry.LocalMachine.OpenSubKey(sHklmFaxclient);
                }
                if (faxKey != null)
                {
                    // If the user key lacks the mode value, the machine key is read as well.
                    object oMode = faxKey.GetValue("MuxerMailMode");
                    if (oMode == null)
                    {
                        // The machine key is opened again even when faxKey already was the machine
                        // key, which then gives the same missing value.
                        faxKey = Registry.LocalMachine.OpenSubKey(sHklmFaxclient);
                        if (faxKey != null)
                        {
                            oMode = faxKey.GetValue("MuxerMailMode");
                        }
                    }
                    if (oMode == null)
                    {
                        FaxPreviewBeforeSend = false;
                    }
                    else
                    {
                        // Unparseable text counts as mode 1.
                        long lMode = 1;
                        // TryParse sets lMode to 0 when it fails, so the explicit 1 is needed for
                        // unparseable text. A negative value such as "-3" gives -1 below and so
                        // false.
                        if (!Int64.TryParse(oMode.ToString(), out lMode))
                        {
                            lMode = 1;
                        }
                        // Integer division: preview is on for modes 2 and above, for example 1 / 2
                        // = 0 gives false and 3 / 2 = 1 gives true.
                        FaxPreviewBeforeSend = lMode / 2 > 0;
                    }
                }
                else
                {
                    // No fax client key in either hive turns preview off.
                    FaxPreviewBeforeSend = false;
                }
            }
            catch (Exception e)
            {
                // Fields and settings assigned before the exception keep their new values. Load
                // ignores the false result.
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                                                    "Read Faxsettings:\n" +
                                                    e.Message + "\n" +
                                                    e.InnerException + "\n" +
                                                    e.StackTrace + "\n" +
                                                    e.Source);
                }
                return false;
            }
            return true;
        }

        #endregion Settings

        #region Events Handling

        /// <summary>
        /// Has no body. Other subscribers still receive the event after it.
        /// </summary>
        private void PropertyChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Fetches user data from the server after each successful load; its exceptions are logged
        /// so they do not reach Load's caller.
        /// </summary>
        private void SettingsLoadedEventHandler(object sender, System.Configuration.SettingsLoadedEventArgs e)
        {
            try
            {
                // The call is inside its own try, so a failure here does not clear m_bLoaded,
                // which Load has already set before raising the event.
                foaming.GetUserInfo();
            }
            catch (Exception e1)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                                                    "Read Usersettings from Server:\n" +
                                                    e1.Message + "\n" +
                                                    e1.InnerException + "\n" +
                                                    e1.StackTrace + "\n" +
                                                    e1.Source);
                }
            }

        }

        /// <summary>
        /// Has no body. The value is stored whatever subscribers do.
        /// </summary>
        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e)
        {
        }

        /// <summary>
        /// Runs before Save writes the add-in key. It mirrors some settings into the client program
        /// key and the address-extension key, which other components read in their own formats. All
        /// errors are swallowed so the main save still proceeds.
        /// </summary>
        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Registry.SetValue creates the user program key when it is missing, so these writes
            // also work on a fresh profile.
            try
            {
                // Stored as string values, matching the values Load reads back with
                // Convert.ToInt32.
                Registry.SetValue(sHkcuKeyClientProgram, "numgrabmaxlen", NumbersMaxLen, Microsoft.Win32.RegistryValueKind.String);
                Registry.SetValue(sHkcuKeyClientProgram, "numgrabminlen", NumbersMinLen, Microsoft.Win32.RegistryValueKind.String);
                // Incoming-call notification is only ever switched on here, never written back as
                // "0".
                if (this.CreateJournalEntries || this.OpenContacts)
                {
                    Registry.SetValue(sHkcuKeyClientProgram, "notifyincomingoutlook", "1", Microsoft.Win32.RegistryValueKind.String);
                }
                // Only a non-empty number is written. An empty VoxToMyPhone leaves the client
                // key's earlier value, which ReadVoxSettings reads back on the next load.
                if (!String.IsNullOrEmpty(this.VoxToMyPhone))
                {
                    Registry.SetValue(sHkcuKeyClient, "tomyphonenumber", VoxToMyPhone, Microsoft.Win32.RegistryValueKind.String);
                }

                #region AddrExt
                // The user key is opened for writing, not created. Without it the machine key is
                // written, which needs write access there; a failure lands in the empty catch.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(Settings.sHkcuAddrExt, true);
                if (key == null)
                {
                    // The same Wow6432Node switch as in ReadFaxSettings, applied here in case that
                    // method has not yet run in this instance.
                    if (Settings.Is64Bit)
                    {
                        sHklmAddrExt = "SOFTWARE\\Wow6432Node\\Priroza\\AddrExt";
                    }
                    key = Registry.LocalMachine.OpenSubKey(sHklmAddrExt, true);
                }
                if (key != null)
                {
                    // One flag for both tags, taken from the SMS setting. The fax flag is not
                    // written separately and is read back as equal to the SMS flag.
                    key.SetValue("AddrExtAktiv", AddrExtSmsEnabled ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
                    // The fax tag strings are written unconditionally, so the address-extension
                    // key always receives the current cached values or their defaults.
                    key.SetValue("FaxPostfix", AddrExtFaxPostfix, Microsoft.Win32.RegistryValueKind.String);
                    key.SetValue("FaxPrefix", AddrExtFaxPrefix, Microsoft.Win32.RegistryValueKind.String);
                    string sSmsNumbers = "";
                    // Empty entries are skipped in the joined list because the comma is only added
                    // after a non-empty prefix. For example {"", "015"} becomes "015".
                    foreach (string s in AddrExtSmsStarts)
                    {
                        if (!String.IsNullOrEmpty(sSmsNumbers))
                        {
                            sSmsNumbers += ",";
                        }
                        sSmsNumbers += s;
                    }
                    // Written as a single REG_SZ. ReadFaxSettings splits it on commas at the next
                    // load.
                    key.SetValue("SMSNumbers", sSmsNumbers, Microsoft.Win32.RegistryValueKind.String);
                    key.SetValue("SmsPostfix", AddrExtSmsPostfix, Microsoft.Win32.RegistryValueKind.String);
                    key.SetValue("SmsPrefix", AddrExtSmsPrefix, Microsoft.Win32.RegistryValueKind.String);
                }
                #endregion
            }
            catch
            {
            }
        }
        #endregion Events Handling

        #region Events

        /// <summary>
        /// The constructor subscribes this class's handlers first. Handlers added later through
        /// Default run after them, so the saving handler's writes precede theirs.
        /// </summary>
        internal event SettingChangingDelegate SettingChanging;
        internal event SettingsSavingDelegate SettingsSaving;
        internal event SettingsLoadedDelegate SettingsLoaded;
        internal event PropertyChangedDelegate PropertyChanged;
        #endregion Events

        #endregion OMClientSettings

    }
}
