/*
 * Supplies Outlook's ribbon customisation: it returns ribbon XML read from embedded resources for
 * each Outlook window type, then answers the callbacks that XML names for Inspector (item window)
 * and Explorer (main window) controls. Most callbacks turn the control's Context into a wrapper
 * through OMClientAddin.FindOutlookInspector or FindOutlookExplorer. Several fall back to the
 * wrapper of the active window when the context does not resolve. Visibility, labels and menu
 * content come from the shared OMClientAddin_Globals settings, and dynamic menus are put together
 * from XML fragments held in each wrapper's fax and SMS lists. The ribbon load callbacks store the
 * IRibbonUI on wrappers and in OMClientAddin.g_Ribbon, which the settings button later uses to
 * invalidate controls.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
namespace BrareMex.Client.OutlookAddin.solbeTix
{
    using System.Linq;
    using System.Text;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Outlook;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Office reaches GetCustomUI and every callback named in the ribbon XML through COM, which is
    /// why the class is COM visible. Callback names and signatures must match the strings used in
    /// the XML exactly.
    /// </summary>
    [ComVisible(true)]
    public class Outlook14Ribbon : Microsoft.Office.Core.IRibbonExtensibility
    {
        /// <summary>
        /// Opening tag for dynamicMenu content. A getContent callback must return a menu element in
        /// the customui namespace, so every FillMenu result starts with this.
        /// </summary>
        private const string RibbonMenuStart = @"<menu xmlns=""http://schemas.microsoft.com/office/2009/07/customui"">";
        /// <summary>
        /// Find button injected into Explorer dynamic menus. Its tag is btnFindNumbers so
        /// Explorer_ButtonClicked, which switches on Tag, routes the click. A separator then
        /// divides it from the fax or SMS items that follow.
        /// </summary>
        private const string RibbonMenuExplorerFindButton = @"<button id=""btnFindNumbers"" tag=""btnFindNumbers"" getDescription=""Explorer_GetDescription"" getLabel=""Explorer_GetLabel"" getVisible =""Explorer_GetVisible"" onAction =""Explorer_ButtonClicked"" getEnabled=""Explorer_GetEnabled"" imageMso =""FindDialog""/><menuSeparator id=""mnuFindButtonSeparator"" />";
        /// <summary>
        /// Same button for Inspector menus, with its callbacks pointing at the Inspector_* handlers
        /// instead.
        /// </summary>
        private const string RibbonMenuInspectorFindButton = @"<button id=""btnFindNumbers"" tag=""btnFindNumbers"" getDescription=""Inspector_GetDescription"" getLabel=""Inspector_GetLabel"" getVisible =""Inspector_GetVisible"" onAction =""Inspector_ButtonClicked"" getEnabled=""Inspector_GetEnabled"" imageMso =""FindDialog""/><menuSeparator id=""mnuFindButtonSeparator"" />";
        private const string RibbonMenuEnd = @"</menu>";
        /// <summary>
        /// Outlook application used to find the active Inspector or Explorer. It is null-checked
        /// and refilled from Globals.OMClientAddin.Application before each use, so a null passed to
        /// the constructor is recovered lazily.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Application m_olApplication;
        /// <summary>
        /// Runs the shared initialisation of OMClientAddin_Globals before Office can invoke any
        /// callback that reads its settings, logger or voice object.
        /// </summary>
        internal Outlook14Ribbon(Microsoft.Office.Interop.Outlook.Application outlookApplication)
        {
            this.m_olApplication = outlookApplication;
            OMClientAddin_Globals.InitGlobalStuff(m_olApplication);
        }
        /// <summary>
        /// Office calls this once per ribbon type with its ribbon ID, for example
        /// "Microsoft.Outlook.Mail.Read" for a read-mail window. Each known ID maps to its own
        /// embedded XML file. Any other ID gets an empty string, so that ribbon is left
        /// uncustomised. A known ID whose resource cannot be found yields null from
        /// GetResourceText.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            if (m_olApplication == null) m_olApplication = Globals.OMClientAddin.Application;
            switch (ribbonID)
            {
                case "Microsoft.Outlook.Explorer":
                    return GetResourceText("Outlook14ExplorerRibbon.xml");
                case "Microsoft.Outlook.Mail.Read":
                    return GetResourceText("Outlook14InspectorReadmailRibbon.xml");
                case "Microsoft.Outlook.Response.Read":
                    return GetResourceText("Outlook14InspectorResponseRibbon.xml");
                case "Microsoft.Outlook.Mail.Compose":
                    return GetResourceText("Outlook14InspectorComposeRibbon.xml");
                case "Microsoft.Outlook.Contact":
                    return GetResourceText("Outlook14InspectorContactRibbon.xml");
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns the registered wrapper for the control's Inspector window. It gives null for a
        /// null control, a null context, or a context that is not an Inspector, such as an
        /// Explorer. Callers then either fall back to the active inspector or do nothing.
        /// </summary>
        private OutlookInspectorUI GetInspector(Microsoft.Office.Core.IRibbonControl control)
        {
            if (control == null) return null;
            if (control.Context == null) return null;
            if (control.Context is Microsoft.Office.Interop.Outlook.Inspector)
            {
                return OMClientAddin.FindOutlookInspector(control.Context);
            }
            return null;
        }
        /// <summary>
        /// The IRibbonUI passed in is attached to the wrapper of whichever inspector is active when
        /// the ribbon loads. If that inspector has no wrapper yet, the ribbon reference is not
        /// stored anywhere.
        /// </summary>
        public void InspectorRibbon_Load(Microsoft.Office.Core.IRibbonUI ribbonUI)
        {
            if (m_olApplication == null) m_olApplication = Globals.OMClientAddin.Application;
            var inspectorWrapper = OMClientAddin.FindOutlookInspector(m_olApplication.ActiveInspector());
            if (inspectorWrapper != null) inspectorWrapper.m_ribbon = ribbonUI;
        }
        /// <summary>
        /// Routes Inspector ribbon clicks by the control's Tag. Unknown tags are ignored.
        /// </summary>
        public void Inspector_ButtonClicked(Microsoft.Office.Core.IRibbonControl control)
        {
            switch (control.Tag)
            {
                // Sends the current item to the voice service. The control's own window is
                // preferred; otherwise the active inspector's wrapper is used, and nothing happens
                // if neither resolves.
                case "btnToMyPhone":
                    var selectedWindow = GetInspector(control);
                    if (selectedWindow != null)
                    {
                        OMClientAddin_Globals.g_vox.ToMyPhone(selectedWindow.CurrentItem);
                    }
                    else
                    {
                        if (m_olApplication == null) m_olApplication = Globals.OMClientAddin.Application;
                        var wrapper = OMClientAddin.FindOutlookInspector(m_olApplication.ActiveInspector());
                        if (wrapper != null) OMClientAddin_Globals.g_vox.ToMyPhone(wrapper.CurrentItem);
                    }
                    break;
                // Plays the current item with the same two-step lookup as btnToMyPhone.
                case "btnPlayVoice":
                    var inspectorUI = GetInspector(control);
                    if (inspectorUI != null)
                    {
                        OMClientAddin_Globals.g_vox.Play(inspectorUI.CurrentItem);
                    }
                    else
                    {
                        if (m_olApplication == null) m_olApplication = Globals.OMClientAddin.Application;
                        var wrapper = OMClientAddin.FindOutlookInspector(m_olApplication.ActiveInspector());
                        if (wrapper != null) OMClientAddin_Globals.g_vox.Play(wrapper.CurrentItem);
                    }
                    break;
                // Unlike the voice buttons, fax options has no active-inspector fallback. If the
                // context is an Inspector without a registered wrapper, one is created here.
                case "btnFaxOptions":
                    OutlookInspectorUI wantedInspector = GetInspector(control);
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, String.Format("OutlookInspectorRibbonCompose btnFaxOptions_Click()"));
                    if (wantedInspector == null)
                        if (control.Context is Microsoft.Office.Interop.Outlook.Inspector)
                        {
                            // The new wrapper gets the same Close and InvalidateControl handlers
                            // as other wrapped inspectors, then joins
                            // OMClientAddin.g_lstOutlInspectors. A later FindOutlookInspector on
                            // this window can therefore return it instead of creating another.
                            wantedInspector = new OutlookInspectorUI((Microsoft.Office.Interop.Outlook.Inspector)control.Context);
                            wantedInspector.Close += OMClientAddin.WrappedInspectorWindow_Close;
                            wantedInspector.InvalidateControl += OMClientAddin.WrappedInspectorWindow_InvalidateControl;
                            OMClientAddin.g_lstOutlInspectors.Add(wantedInspector);
                        }
                    if (wantedInspector != null)
                    {
                        wantedInspector.FaxOptions_Click();
                    }
                    break;
                // Manual number search works only through the control's own Inspector wrapper;
                // without one the click is a no-op.
                case "btnFindNumbers":
                    {
                        OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "OutlookInspector FindNumbersClicked");
                        var inspUI = GetInspector(control);
                        if (inspUI != null)
                            inspUI.FindNumbers();
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Only the group has a description, taken from the configured caption. Every other tag
        /// returns an empty string.
        /// </summary>
        public string Inspector_GetDescription(Microsoft.Office.Core.IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "LanrinexClientGroup":
                    return OMClientAddin_Globals.g_Settings.OutlookCaption;
                default:
                    return "";
            }
        }
        /// <summary>
        /// Labels come from the resource manager so they follow the UI culture. The caption-based
        /// entries use the setting, and "Voice" is fixed text. Unknown tags get an empty label.
        /// </summary>
        public string Inspector_GetLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "mnuLanrinexClient":
                case "LanrinexClientGroup":
                    return OMClientAddin_Globals.g_Settings.OutlookCaption;
                case "mnuVoiceToMyPhone":
                    return "Voice";
                case "btnToMyPhone":
                    return OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone");
                case "btnPlayVoice":
                    return OMClientAddin_Resources.ResourceManager.GetString("Play");
                case "mnuFaxClient":
                    return OMClientAddin_Resources.ResourceManager.GetString("Fax");
                case "mnuSmsClient":
                    return OMClientAddin_Resources.ResourceManager.GetString("Sms");
                case "btnFindNumbers":
                    return OMClientAddin_Resources.ResourceManager.GetString("FindNumbers");
                case "LanrinexClientGroupFaxOptions":
                    return OMClientAddin_Resources.ResourceManager.GetString("Group.FaxOptions");
                case "btnFaxOptions":
                    return OMClientAddin_Resources.ResourceManager.GetString("FaxOptions");
                default:
                    return "";
            }
        }
        /// <summary>
        /// Two passes. Controls identified by Id are the attachment-context ones; they return from
        /// the first switch and their Tag is never checked. Every other control is decided by its
        /// Tag.
        /// </summary>
        public bool Inspector_GetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            switch (control.Id)
            {
                case "CtxAtt_btnToMyPhone":
                case "CtxAtt_btnPlayVoice":
                case "CtxAtt_mnuVoiceToMyPhone":
                case "Attachment_LanrinexClientGroup":
                    // Attachment voice controls show only when a server name is configured, voice
                    // is enabled, and the active inspector's current item is a MailItem. An
                    // unresolved active inspector hides them.
                    if (!string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.FmsrvServer) && OMClientAddin_Globals.g_Settings.VoiceVisible)
                    {
                        if (m_olApplication == null) m_olApplication = Globals.OMClientAddin.Application;
                        var inspectorWrapper = OMClientAddin.FindOutlookInspector(m_olApplication.ActiveInspector());
                        if (inspectorWrapper != null)
                            return (inspectorWrapper.CurrentItem is Microsoft.Office.Interop.Outlook.MailItem);
                    }
                    return false;
            }
            switch (control.Tag)
            {
                case "LanrinexClientGroupFaxOptions": return OMClientAddin_Globals.g_Settings.FaxOptionsVisible;
                // The manual find button is visible exactly when NoAutoFindEmailInspector is true.
                case "btnFindNumbers": return OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector;
                case "mnuVoiceToMyPhone":
                case "btnPlayVoice":
                case "btnToMyPhone":
                    // Here the control's own context must be an Inspector, whereas the Id branch
                    // above looks at the active inspector. For example, FmsrvServer "srv",
                    // VoiceVisible true and a contact item give false.
                    if (!string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.FmsrvServer) && OMClientAddin_Globals.g_Settings.VoiceVisible && control.Context is Microsoft.Office.Interop.Outlook.Inspector)
                    {
                        var inspectorWrapper = GetInspector(control);
                        if (inspectorWrapper != null)
                        {
                            return (inspectorWrapper.CurrentItem is Microsoft.Office.Interop.Outlook.MailItem);
                        }
                    }
                    return false;
                default:
                    // Controls not listed above stay visible.
                    return true;
            }
        }
        /// <summary>
        /// Builds dynamicMenu XML: opening menu tag, the optional find button, the wrapper's
        /// prebuilt item fragments in list order, then the closing tag. For example, with
        /// NoAutoFindEmailInspector true and two fax entries the result is start + find button +
        /// separator + entry1 + entry2 + end. A non-Inspector context or a missing wrapper still
        /// yields a valid empty menu. An unknown tag returns null.
        /// </summary>
        public string Inspector_FillMenu(Microsoft.Office.Core.IRibbonControl control)
        {
            StringBuilder sb = null;
            switch (control.Tag)
            {
                case "mnuFaxClient":
                    sb = new System.Text.StringBuilder();
                    sb.Append(RibbonMenuStart);
                    if (control.Context is Microsoft.Office.Interop.Outlook.Inspector)
                    {
                        if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector) sb.Append(RibbonMenuInspectorFindButton);
                        OutlookInspectorUI inspInterface = GetInspector(control);
                        if (inspInterface != null)
                        {
                            foreach (string itm in inspInterface.m_lstFaxItems)
                            {
                                sb.Append(itm);
                            }
                        }
                    }
                    sb.Append(RibbonMenuEnd);
                    return sb.ToString();
                case "mnuSmsClient":
                    sb = new System.Text.StringBuilder();
                    sb.Append(RibbonMenuStart);
                    if (control.Context is Microsoft.Office.Interop.Outlook.Inspector)
                    {
                        if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector) sb.Append(RibbonMenuInspectorFindButton);
                        OutlookInspectorUI inspInterface = GetInspector(control);
                        if (inspInterface != null)
                        {
                            foreach (string itm in inspInterface.m_lstSmsItems)
                            {
                                sb.Append(itm);
                            }
                        }
                    }
                    sb.Append(RibbonMenuEnd);
                    return sb.ToString();
            }
            return null;
        }
        /// <summary>
        /// No Inspector control has a custom image. Every tag falls to the default and returns
        /// null.
        /// </summary>
        public System.Drawing.Bitmap Inspector_GetImage(Microsoft.Office.Core.IRibbonControl control)
        {
            switch (control.Tag)
            {
                default:
                    return null;
            }
        }
        /// <summary>
        /// The control's Tag string is passed unchanged to OMClientAddin.NewFax. A control without
        /// a tag does nothing.
        /// </summary>
        public void FaxButtonClicked(Microsoft.Office.Core.IRibbonControl control)
        {
            if (control.Tag != null) OMClientAddin.NewFax(control.Tag.ToString());
        }
        /// <summary>
        /// Same as FaxButtonClicked, but hands the tag to OMClientAddin.NewSms.
        /// </summary>
        public void SmsButtonClicked(Microsoft.Office.Core.IRibbonControl control)
        {
            if (control.Tag != null) OMClientAddin.NewSms(control.Tag.ToString());
        }
        /// <summary>
        /// Explorer counterpart of GetInspector. It returns null unless the context is an Explorer
        /// with a registered wrapper.
        /// </summary>
        private OutlookExplorerUI GetExplorer(Microsoft.Office.Core.IRibbonControl control)
        {
            if (control == null) return null;
            if (control.Context == null) return null;
            if (control.Context is Microsoft.Office.Interop.Outlook.Explorer)
            {
                return OMClientAddin.FindOutlookExplorer(control.Context);
            }
            return null;
        }
        /// <summary>
        /// Besides attaching the ribbon to the active explorer's wrapper, it is stored in
        /// OMClientAddin.g_Ribbon. The settings button depends on that field being set before it
        /// invalidates controls.
        /// </summary>
        public void ExplorerRibbon_Load(Microsoft.Office.Core.IRibbonUI ribbonUI)
        {
            if (m_olApplication == null) m_olApplication = Globals.OMClientAddin.Application;
            OMClientAddin.g_Ribbon = ribbonUI;
            var expWrapper = OMClientAddin.FindOutlookExplorer(m_olApplication.ActiveExplorer());
            if (expWrapper != null) expWrapper.m_ribbon = ribbonUI;
        }
        public void Explorer_ButtonClicked(Microsoft.Office.Core.IRibbonControl control)
        {
            switch (control.Tag)
            {
                // The settings form is created on first use and kept for reuse. ShowDialog blocks
                // until it closes, and only then are the voice buttons invalidated. Office then
                // calls getVisible and getLabel again for them, so changed settings take effect at
                // once.
                case "btnSettingsClientAddin":
                    if (OMClientAddin_Globals.g_frmAddinSettings == null)
                        OMClientAddin_Globals.g_frmAddinSettings = new frmAddinSettings();

                    OMClientAddin_Globals.g_frmAddinSettings.ShowDialog();
                    OMClientAddin.g_Ribbon.InvalidateControl("btnToMyPhone");
                    OMClientAddin.g_Ribbon.InvalidateControl("btnPlayVoice");
                    break;
                // Hands the action to the Explorer wrapper, which works on its own selection. The
                // active explorer's wrapper is the fallback when the context does not resolve.
                case "btnToMyPhone":
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "OutlookExplorer To My Phone Clicked");
                    var wantedExpUI = GetExplorer(control);
                    if (wantedExpUI != null)
                    {
                        wantedExpUI.ToMyPhone();
                    }
                    else
                    {
                        if (m_olApplication == null) m_olApplication = Globals.OMClientAddin.Application;
                        var wrapper = OMClientAddin.FindOutlookExplorer(m_olApplication.ActiveExplorer());
                        if (wrapper != null) wrapper.ToMyPhone();
                    }
                    break;
                // Plays voice through the Explorer wrapper, with the same
                // context-then-active-explorer fallback as btnToMyPhone.
                case "btnPlayVoice":
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "OutlookExplorer Play Voice Clicked");
                    var explorerUI = GetExplorer(control);
                    if (explorerUI != null)
                    {
                        explorerUI.PlayVoice();
                    }
                    else
                    {
                        if (m_olApplication == null) m_olApplication = Globals.OMClientAddin.Application;
                        var wrapper = OMClientAddin.FindOutlookExplorer(m_olApplication.ActiveExplorer());
                        if (wrapper != null)
                        {
                            wrapper.PlayVoice();
                        }
                    }
                    break;
                // Like the Inspector version, it uses only the control's own Explorer wrapper and
                // does nothing without one.
                case "btnFindNumbers":
                    {
                        OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "OutlookExplorer FindNumbersClicked");
                        var expUI = GetExplorer(control);
                        if (expUI != null)
                            expUI.FindNumbers();
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The mnuLanrinexClient resource string is a format pattern whose {0} receives the
        /// configured caption. The settings description is built by concatenation and is not
        /// localised.
        /// </summary>
        public string Explorer_GetDescription(Microsoft.Office.Core.IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "LanrinexClientGroup":
                    return OMClientAddin_Globals.g_Settings.OutlookCaption;
                case "mnuLanrinexClient":
                    return String.Format(OMClientAddin_Resources.ResourceManager.GetString("Call BrareMex Client functions"), OMClientAddin_Globals.g_Settings.OutlookCaption);
                case "btnSettingsClientAddin":
                    return "Open " + OMClientAddin_Globals.g_Settings.OutlookCaption + " Addin Settings Dialog";
                case "mnuVoiceToMyPhone":
                    return OMClientAddin_Resources.ResourceManager.GetString("Use voice");
                default:
                    return "";
            }
        }
        /// <summary>
        /// The context-menu tags ctxmnuFaxClient and ctxmnuSmsClient share labels with their ribbon
        /// menu counterparts.
        /// </summary>
        public string Explorer_GetLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "mnuLanrinexClient":
                case "LanrinexClientGroup":
                    return OMClientAddin_Globals.g_Settings.OutlookCaption;
                case "btnSettingsClientAddin":
                    return OMClientAddin_Resources.ResourceManager.GetString("Settings");
                case "mnuVoiceToMyPhone":
                    return "Voice";
                case "btnToMyPhone":
                    return OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone");
                case "btnPlayVoice":
                    return OMClientAddin_Resources.ResourceManager.GetString("Play");
                case "mnuFaxClient":
                case "ctxmnuFaxClient":
                    return OMClientAddin_Resources.ResourceManager.GetString("Fax");
                case "mnuSmsClient":
                case "ctxmnuSmsClient":
                    return OMClientAddin_Resources.ResourceManager.GetString("Sms");
                case "btnFindNumbers":
                    return OMClientAddin_Resources.ResourceManager.GetString("FindNumbers");
                default:
                    return "";
            }
        }
        /// <summary>
        /// The Id switch runs first for the two groups. The main group shows if SettingsVisible is
        /// true, otherwise only when a server is configured and voice is enabled. For example,
        /// SettingsVisible false and FmsrvServer "  " give false, because whitespace counts as
        /// unset.
        /// </summary>
        public bool Explorer_GetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            switch (control.Id)
            {
                case "Mail_LanrinexClientGroup":
                    if (OMClientAddin_Globals.g_Settings.SettingsVisible)
                        return true;
                    else if (!string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.FmsrvServer))
                        return OMClientAddin_Globals.g_Settings.VoiceVisible;
                    else
                        return false;
                // The attachment group depends only on the server name and VoiceVisible.
                // SettingsVisible is not consulted.
                case "Attachment_LanrinexClientGroup":
                    if (string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.FmsrvServer))
                        return false;
                    else
                        return OMClientAddin_Globals.g_Settings.VoiceVisible;
            }
            // Unlike the Inspector callback, Explorer voice controls do not check the selected
            // item's type; the server name and VoiceVisible alone decide.
            switch (control.Tag)
            {
                case "btnSettingsClientAddin":
                    return OMClientAddin_Globals.g_Settings.SettingsVisible;
                case "mnuVoiceToMyPhone":
                case "btnToMyPhone":
                case "btnPlayVoice":
                    if (!string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.FmsrvServer))
                        return OMClientAddin_Globals.g_Settings.VoiceVisible;
                    else
                        return false;
                default:
                    return true;
            }
        }
        /// <summary>
        /// The mnu* cases read the control's Explorer context and may prepend the find button. The
        /// ctxmnu* cases are context menus: they use the active explorer's wrapper instead, never
        /// add the find button, and require a selected item. Otherwise the menu is empty. An
        /// unknown tag returns null.
        /// </summary>
        public string Explorer_FillMenu(Microsoft.Office.Core.IRibbonControl control)
        {
            StringBuilder sb = null;
            switch (control.Tag)
            {
                case "mnuFaxClient":
                    sb = new StringBuilder();
                    sb.Append(RibbonMenuStart);
                    if (control.Context is Microsoft.Office.Interop.Outlook.Explorer)
                    {
                        if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer) sb.Append(RibbonMenuExplorerFindButton);
                        OutlookExplorerUI expInterface = GetExplorer(control);
                        if (expInterface != null)
                        {
                            foreach (string itm in expInterface.m_lstFaxItems)
                            {
                                sb.Append(itm);
                            }
                        }
                    }
                    sb.Append(RibbonMenuEnd);
                    return sb.ToString();
                // Context-menu fax items come from the active explorer and are listed only while
                // its wrapper reports a selection.
                case "ctxmnuFaxClient":
                    sb = new StringBuilder();
                    sb.Append(RibbonMenuStart);
                    if (m_olApplication == null) m_olApplication = Globals.OMClientAddin.Application;
                    var expWrapper2 = OMClientAddin.FindOutlookExplorer(m_olApplication.ActiveExplorer());
                    if (expWrapper2 != null && expWrapper2.SelectedItem != null)
                    {
                        foreach (string itm in expWrapper2.m_lstFaxItems)
                        {
                            sb.Append(itm);
                        }
                    }
                    sb.Append(RibbonMenuEnd);
                    return sb.ToString();
                case "mnuSmsClient":
                    sb = new StringBuilder();
                    sb.Append(RibbonMenuStart);
                    if (control.Context is Microsoft.Office.Interop.Outlook.Explorer)
                    {
                        if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer) sb.Append(RibbonMenuExplorerFindButton);
                        OutlookExplorerUI expInterface = GetExplorer(control);
                        if (expInterface != null)
                        {
                            foreach (string itm in expInterface.m_lstSmsItems)
                            {
                                sb.Append(itm);
                            }
                        }
                    }
                    sb.Append(RibbonMenuEnd);
                    return sb.ToString();
                // SMS variant of the context menu, with the same active-explorer and selection
                // rules as the fax one.
                case "ctxmnuSmsClient":
                    sb = new StringBuilder();
                    sb.Append(RibbonMenuStart);
                    if (m_olApplication == null) m_olApplication = Globals.OMClientAddin.Application;
                    var expWrapper3 = OMClientAddin.FindOutlookExplorer(m_olApplication.ActiveExplorer());
                    if (expWrapper3 != null && expWrapper3.SelectedItem != null)
                    {
                        foreach (string itm in expWrapper3.m_lstSmsItems)
                        {
                            sb.Append(itm);
                        }
                    }
                    sb.Append(RibbonMenuEnd);
                    return sb.ToString();
            }
            return null;
        }
        /// <summary>
        /// Only the main menu has an image. Each call wraps the resource image in a new Bitmap, and
        /// any other tag gets null.
        /// </summary>
        public System.Drawing.Bitmap Explorer_GetImage(Microsoft.Office.Core.IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "mnuLanrinexClient":
                    return new System.Drawing.Bitmap(OMClientAddin_Resources.ledred32);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Both branches return true, so the tab is visible in every context.
        /// </summary>
        public bool OutlookExplorerTab_GetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            if (control.Context is Microsoft.Office.Interop.Outlook.Explorer)
            {
                var selected = control.Context;
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// Walks the manifest resource names in their listed order and returns the text of the
        /// first one that matches. A name matches if it equals resourceName ignoring case, ends
        /// with it ignoring case, or contains it case-sensitively. A name that matches only by
        /// suffix therefore wins over an exact match listed later. For example,
        /// "Outlook14ExplorerRibbon.xml" matches a namespace-prefixed name such as
        /// "A.B.Outlook14ExplorerRibbon.xml" through the suffix test. The method returns null when
        /// no name matches.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            var asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
                else if (resourceNames[i].EndsWith(resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
                else if (resourceNames[i].Contains(resourceName))
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            // No resource name matched under any of the three tests, so GetCustomUI passes this
            // null on to Office.
            return null;
        }
    }
}
