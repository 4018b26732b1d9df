// Stand-in for Office's and the VSTO runtime's part in running an add-in: the VSTO 4 start
// (constructor with Factory and service provider, Initialize, InitializeDataBindings, the ribbon
// through RequestService, designer ribbons through CreateRibbonObjects, FinishInitialization) and
// the VSTO 2005 start (constructor with the runtime's service provider, IStartup), shut-down, the
// Office 2010 ribbon XML (GetCustomUI once per ribbon id, onLoad with an IRibbonUI, callbacks by
// name with an IRibbonControl whose Context is the window, dynamicMenu content from getContent),
// the designer ribbons (one set per window, Load/Click/ItemsLoading) and command bar buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace OfficeStandIn
{
    public sealed class AddInRunner
    {
        private readonly OutlookApplication m_app;
        private readonly VstoFactory m_factory = new VstoFactory();
        private readonly RuntimeServices m_services;
        private readonly List<RibbonBase> m_designerRibbons = new List<RibbonBase>();
        private readonly Dictionary<string, XElement> m_customUI = new Dictionary<string, XElement>();
        private readonly Dictionary<object, RibbonWindow> m_windows = new Dictionary<object, RibbonWindow>();
        private IRibbonExtensibility m_ribbonX;

        private AddInRunner(OutlookApplication app)
        {
            m_app = app;
            m_services = new RuntimeServices(app);
        }

        public object AddIn { get; private set; }

        /// <summary>Loads the add-in class of the assembly (the one marked [StartupObject]) as the
        /// VSTO runtime does and loads the ribbons of the windows already open.</summary>
        public static AddInRunner Start(OutlookApplication app, Assembly addInAssembly)
        {
            AddInRunner runner = new AddInRunner(app);
            Type type = addInAssembly.GetTypes().First(t => t.IsDefined(typeof(StartupObjectAttribute), false));
            if (typeof(OutlookAddInBase).IsAssignableFrom(type))
            {
                OutlookAddInBase addIn = (OutlookAddInBase)Activator.CreateInstance(type, new object[] { runner.m_factory, runner.m_services });
                runner.AddIn = addIn;
                IEntryPoint entry = addIn;
                entry.Initialize();
                entry.InitializeDataBindings();
                runner.m_ribbonX = addIn.RequestService(typeof(IRibbonExtensibility).GUID) as IRibbonExtensibility;
                foreach (IRibbonExtension ribbon in addIn.CreateRibbonObjects())
                    runner.m_designerRibbons.Add((RibbonBase)ribbon);
                entry.FinishInitialization();
            }
            else
            {
                IStartup addIn = (IStartup)Activator.CreateInstance(type, new object[] { runner.m_services });
                runner.AddIn = addIn;
                addIn.Initialize();
                addIn.InitializeDataBindings();
                addIn.FinishInitialization();
            }
            app.WindowOpened += runner.OnWindowOpened;
            app.WindowClosed += runner.OnWindowClosed;
            foreach (Explorer e in app.Explorers) runner.OnWindowOpened(e);
            foreach (Inspector i in app.Inspectors) runner.OnWindowOpened(i);
            return runner;
        }

        /// <summary>Outlook quits (its windows close), then the add-in is shut down.</summary>
        public void Shutdown()
        {
            m_app.Quit();
            m_app.WindowOpened -= OnWindowOpened;
            m_app.WindowClosed -= OnWindowClosed;
            if (AddIn is IEntryPoint) ((IEntryPoint)AddIn).OnShutdown();
            else ((IStartup)AddIn).OnShutdown();
        }

        /// <summary>The ribbon id Office uses for the window's kind.</summary>
        public static string RibbonIdOf(object window)
        {
            if (window is Explorer) return "Microsoft.Outlook.Explorer";
            object item = ((Inspector)window).CurrentItem;
            if (item is ContactItem) return "Microsoft.Outlook.Contact";
            return ((MailItem)item).Sent ? "Microsoft.Outlook.Mail.Read" : "Microsoft.Outlook.Mail.Compose";
        }

        private void OnWindowOpened(object window)
        {
            RibbonWindow w = new RibbonWindow { Window = window, RibbonId = RibbonIdOf(window) };
            m_windows[window] = w;
            if (m_ribbonX != null)
            {
                if (!m_customUI.ContainsKey(w.RibbonId))
                    LoadCustomUI(w.RibbonId);
                w.CustomUI = m_customUI[w.RibbonId];
            }
            foreach (RibbonBase prototype in m_designerRibbons)
            {
                if (!(prototype.RibbonType ?? "").Split(',').Select(s => s.Trim()).Contains(w.RibbonId))
                    continue;
                RibbonBase ribbon = (RibbonBase)Activator.CreateInstance(prototype.GetType(), true);
                ribbon.Context = window;
                ribbon.RibbonId = w.RibbonId;
                ribbon.RibbonUI = new RibbonUI(m_app, w.RibbonId);
                m_factory.Ribbons.m_lstOpenRibbons.Add(ribbon);
                w.Ribbons.Add(ribbon);
                ribbon.PerformLoad();
            }
        }

        private void OnWindowClosed(object window)
        {
            RibbonWindow w;
            if (!m_windows.TryGetValue(window, out w)) return;
            m_windows.Remove(window);
            foreach (RibbonBase ribbon in w.Ribbons)
            {
                ribbon.PerformClose();
                m_factory.Ribbons.m_lstOpenRibbons.Remove(ribbon);
                ribbon.Dispose();
            }
        }

        /// <summary>Office asks once per ribbon id for the XML and calls its onLoad once.</summary>
        private void LoadCustomUI(string ribbonId)
        {
            XElement ui = null;
            string xml = m_ribbonX.GetCustomUI(ribbonId);
            if (!string.IsNullOrEmpty(xml))
            {
                try { ui = XElement.Parse(xml); }
                catch (System.Xml.XmlException e) { m_app.Note("ribbon " + ribbonId + ": custom UI rejected: " + e.Message); }
            }
            m_customUI[ribbonId] = ui;
            string onLoad = ui == null ? null : (string)ui.Attribute("onLoad");
            if (onLoad != null)
            {
                try { Invoke(onLoad, new RibbonUI(m_app, ribbonId)); }
                catch (System.Exception e) { m_app.Note("ribbon " + ribbonId + ": " + onLoad + " failed: " + e.Message); }
            }
        }

        private object Invoke(string callback, params object[] args)
        {
            MethodInfo method = m_ribbonX.GetType().GetMethod(callback, BindingFlags.Public | BindingFlags.Instance);
            if (method == null)
                throw new MissingMethodException(m_ribbonX.GetType().Name, callback);
            try { return method.Invoke(m_ribbonX, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        private RibbonWindow Window(object window)
        {
            RibbonWindow w;
            if (window == null || !m_windows.TryGetValue(window, out w))
                throw new ArgumentException("no such window");
            return w;
        }

        private IRibbonControl Control(RibbonWindow w, XElement element)
        {
            // Controls of a context menu of the main window get the selection as their context.
            bool inContextMenu = element.Ancestors().Any(a => a.Name.LocalName == "contextMenu");
            object context = inContextMenu && w.Window is Explorer ? (object)((Explorer)w.Window).Selection : w.Window;
            return new RibbonControlContext((string)element.Attribute("id"), (string)element.Attribute("tag"), context);
        }

        private string Label(RibbonWindow w, XElement element)
        {
            string getLabel = (string)element.Attribute("getLabel");
            if (getLabel == null) return (string)element.Attribute("label") ?? "";
            try { return (string)Invoke(getLabel, Control(w, element)); }
            catch (System.Exception e) { return "<" + getLabel + " failed: " + e.Message + ">"; }
        }

        private string Visible(RibbonWindow w, XElement element)
        {
            string getVisible = (string)element.Attribute("getVisible");
            if (getVisible == null) return (string)element.Attribute("visible") == "false" ? "False" : "True";
            try { return Invoke(getVisible, Control(w, element)).ToString(); }
            catch (System.Exception e) { return "<" + getVisible + " failed: " + e.Message + ">"; }
        }

        private IEnumerable<XElement> XmlControls(RibbonWindow w)
        {
            IEnumerable<XElement> all = w.CustomUI == null ? Enumerable.Empty<XElement>() : w.CustomUI.Descendants();
            return all.Concat(w.Menus.Values.SelectMany(m => m.Elements())).Where(e => e.Attribute("id") != null);
        }

        /// <summary>The window's controls: ribbon XML (label and visibility from the callbacks),
        /// opened dynamic menus, designer ribbons and command bars.</summary>
        public IList<string> Describe(object window)
        {
            RibbonWindow w = Window(window);
            List<string> lines = new List<string>();
            lines.Add("window: " + w.RibbonId + (w.CustomUI == null && m_ribbonX != null ? " (no ribbon XML)" : ""));
            foreach (XElement e in XmlControls(w))
                lines.Add(string.Format("  {0} id={1} tag={2} label=\"{3}\" visible={4}", e.Name.LocalName, (string)e.Attribute("id"), (string)e.Attribute("tag"), Label(w, e), Visible(w, e)));
            foreach (RibbonBase ribbon in w.Ribbons)
            {
                lines.Add("  ribbon " + ribbon.Name);
                foreach (RibbonComponent c in Components(ribbon))
                    lines.Add(string.Format("    {0} name={1} tag={2} label=\"{3}\" visible={4}", c.GetType().Name, c.Name, c.Tag, c.Label, c.Visible));
            }
            lines.AddRange(((OfficeCommandBars)Bars(window)).Describe().Select(l => "  " + l));
            return lines;
        }

        private static CommandBars Bars(object window)
        {
            return window is Explorer ? ((Explorer)window).CommandBars : ((Inspector)window).CommandBars;
        }

        private static IEnumerable<RibbonComponent> Components(RibbonBase ribbon)
        {
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                yield return tab;
                foreach (RibbonGroup group in tab.Groups)
                {
                    yield return group;
                    foreach (RibbonComponent c in Flatten(group.Items)) yield return c;
                }
            }
        }

        private static IEnumerable<RibbonComponent> Flatten(IEnumerable<Microsoft.Office.Tools.Ribbon.RibbonControl> items)
        {
            foreach (Microsoft.Office.Tools.Ribbon.RibbonControl c in items)
            {
                yield return c;
                IEnumerable<Microsoft.Office.Tools.Ribbon.RibbonControl> inner = c is RibbonBox ? ((RibbonBox)c).Items : c is RibbonMenu ? ((RibbonMenu)c).Items : null;
                if (inner != null)
                    foreach (RibbonComponent i in Flatten(inner)) yield return i;
            }
        }

        /// <summary>The user pressing a control of the window, found by id, tag or label: Office calls
        /// the onAction callback, opens a dynamic menu (getContent) or a designer menu
        /// (ItemsLoading), raises a designer button's or a command bar button's Click.
        /// Returns the entries of a menu it opened.</summary>
        public IList<string> Press(object window, string key)
        {
            RibbonWindow w = Window(window);
            List<XElement> xml = XmlControls(w).ToList();
            XElement element = xml.FirstOrDefault(e => (string)e.Attribute("id") == key)
                ?? xml.FirstOrDefault(e => (string)e.Attribute("tag") == key)
                ?? xml.FirstOrDefault(e => Label(w, e) == key);
            if (element != null)
            {
                if (element.Name.LocalName == "dynamicMenu")
                    return OpenMenu(w, element);
                string onAction = (string)element.Attribute("onAction");
                if (onAction == null)
                    throw new InvalidOperationException(key + " has no onAction");
                Invoke(onAction, Control(w, element));
                return new string[0];
            }
            RibbonComponent component = w.Ribbons.SelectMany(Components)
                .FirstOrDefault(c => c.Name == key || (c.Tag != null && c.Tag.ToString() == key) || c.Label == key);
            if (component is RibbonButton)
            {
                ((RibbonButton)component).PerformClick();
                return new string[0];
            }
            if (component is RibbonMenu)
            {
                RibbonMenu menu = (RibbonMenu)component;
                if (menu.Dynamic) menu.PerformItemsLoading();
                return Flatten(menu.Items).Select(c => string.Format("{0} name={1} tag={2} label=\"{3}\"", c.GetType().Name, c.Name, c.Tag, c.Label)).ToList();
            }
            OfficeCommandBarButton button = ((OfficeCommandBars)Bars(window)).FindControl(key) as OfficeCommandBarButton;
            if (button != null)
            {
                button.Press();
                return new string[0];
            }
            throw new ArgumentException("no control '" + key + "' in this window");
        }

        private IList<string> OpenMenu(RibbonWindow w, XElement element)
        {
            string id = (string)element.Attribute("id");
            string xml = (string)Invoke((string)element.Attribute("getContent"), Control(w, element));
            w.Menus.Remove(id);
            if (string.IsNullOrEmpty(xml))
                return new string[0];
            XElement menu = XElement.Parse(xml);
            w.Menus[id] = menu;
            return menu.Elements().Select(e => string.Format("{0} id={1} tag={2} label=\"{3}\"", e.Name.LocalName, (string)e.Attribute("id"), (string)e.Attribute("tag"), Label(w, e))).ToList();
        }

        private sealed class RibbonWindow
        {
            public object Window;
            public string RibbonId;
            public XElement CustomUI;
            public readonly Dictionary<string, XElement> Menus = new Dictionary<string, XElement>();
            public readonly List<RibbonBase> Ribbons = new List<RibbonBase>();
        }
    }

    internal sealed class RibbonControlContext : IRibbonControl
    {
        public RibbonControlContext(string id, string tag, object context)
        {
            Id = id;
            Tag = tag;
            Context = context;
        }
        public string Id { get; private set; }
        public string Tag { get; private set; }
        public object Context { get; private set; }
    }

    /// <summary>Office's ribbon object handed to onLoad; invalidations are noted in Outlook's journal.</summary>
    internal sealed class RibbonUI : IRibbonUI
    {
        private readonly OutlookApplication m_app;
        private readonly string m_sRibbonId;

        public RibbonUI(OutlookApplication app, string ribbonId)
        {
            m_app = app;
            m_sRibbonId = ribbonId;
        }

        public void Invalidate() { m_app.Note("ribbon " + m_sRibbonId + ": invalidated"); }
        public void InvalidateControl(string ControlID) { m_app.Note("ribbon " + m_sRibbonId + ": invalidated " + ControlID); }
    }

    internal sealed class VstoFactory : Factory
    {
        public readonly RibbonFactory Ribbons = new RibbonFactory();
        public RibbonFactory GetRibbonFactory() { return Ribbons; }

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, IHostItemProvider hostItemProvider, string primaryCookie, string identifier, object containerComponent)
        {
            return new TaskPanes();
        }

        private sealed class TaskPanes : CustomTaskPaneCollection
        {
            public void BeginInit() { }
            public void EndInit() { }
            public void Dispose() { }
        }
    }

    /// <summary>The runtime's services: the host item (Outlook's Application); no cached data.</summary>
    internal sealed class RuntimeServices : IServiceProvider, IRuntimeServiceProvider, IHostItemProvider
    {
        private readonly OutlookApplication m_app;
        public RuntimeServices(OutlookApplication app) { m_app = app; }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(IHostItemProvider) ? this : null;
        }

        public void GetHostObject(string primaryType, string primaryCookie, out object hostObject)
        {
            if (primaryType != typeof(Application).FullName)
                throw new ArgumentException("no host object of type " + primaryType);
            hostObject = m_app;
        }
    }
}
