// Stand-in for the VSTO runtime: Microsoft.VisualStudio.Tools.Applications.Runtime (the runtime's
// interfaces), Microsoft.Office.Tools (the VSTO 2005 AddIn base, task panes, cached data),
// Microsoft.Office.Tools.Outlook (the VSTO 4 OutlookAddInBase and Factory),
// Microsoft.Office.Tools.Ribbon (the ribbon designer classes) and
// Microsoft.VisualStudio.Tools.Office.Runtime.Security (the trust inclusion list).
// OfficeStandIn.AddInRunner plays the runtime that drives these classes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Win32;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index) { }
    }

    public interface IRuntimeServiceProvider
    {
        object GetService(Type serviceType);
    }

    public interface IHostItemProvider
    {
        void GetHostObject(string primaryType, string primaryCookie, out object hostObject);
    }

    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        bool IsCached(object hostItem, string member);
        void StartCaching(object hostItem, string member);
        void StopCaching(object hostItem, string member);
        bool NeedsFill(object hostItem, string member);
    }

    /// <summary>VSTO 2005: the add-in class itself implements the start-up sequence.</summary>
    public interface IStartup
    {
        void Initialize();
        void InitializeDataBindings();
        void FinishInitialization();
        void OnShutdown();
    }

    /// <summary>VSTO 4: the runtime drives the add-in base class through this interface.</summary>
    public interface IEntryPoint
    {
        void Initialize();
        void InitializeDataBindings();
        void FinishInitialization();
        void OnShutdown();
    }
}

namespace Microsoft.Office.Tools
{
    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        bool IsCached(object hostItem, string member);
        void StartCaching(object hostItem, string member);
        void StopCaching(object hostItem, string member);
        bool NeedsFill(object hostItem, string member);
    }

    public interface CustomTaskPaneCollection : IDisposable, ISupportInitialize { }

    /// <summary>The VSTO 2005 add-in base.</summary>
    public class AddIn
    {
        public AddIn(IHostItemProvider hostItemProvider, IRuntimeServiceProvider runtimeServiceProvider, string primaryCookie, object container, string identifier)
        {
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual void OnStartup()
        {
            if (Startup != null) Startup(this, EventArgs.Empty);
        }

        public virtual void OnShutdown()
        {
            if (Shutdown != null) Shutdown(this, EventArgs.Empty);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    using Microsoft.Office.Tools;

    public interface Factory
    {
        RibbonFactory GetRibbonFactory();
        CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, IHostItemProvider hostItemProvider, string primaryCookie, string identifier, object containerComponent);
    }

    /// <summary>The VSTO 4 add-in base. The runtime calls the start-up sequence through IEntryPoint,
    /// asks RequestService for the ribbon and CreateRibbonObjects for designer ribbons.</summary>
    public abstract class OutlookAddInBase : IEntryPoint
    {
        private readonly IServiceProvider m_serviceProvider;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            m_serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected ICachedDataProvider DataHost
        {
            get { return m_serviceProvider == null ? null : m_serviceProvider.GetService(typeof(ICachedDataProvider)) as ICachedDataProvider; }
        }

        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            IHostItemProvider provider = (IHostItemProvider)m_serviceProvider.GetService(typeof(IHostItemProvider));
            object host;
            provider.GetHostObject(type.FullName, primaryCookie, out host);
            return (T)host;
        }

        protected virtual void Initialize() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void FinishInitialization() { }

        protected virtual void OnStartup()
        {
            if (Startup != null) Startup(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            if (Shutdown != null) Shutdown(this, EventArgs.Empty);
        }

        public void BeginInit() { }
        public void EndInit() { }

        protected internal virtual IRibbonExtensibility CreateRibbonExtensibilityObject() { return null; }
        protected internal virtual IRibbonExtension[] CreateRibbonObjects() { return new IRibbonExtension[0]; }

        protected internal virtual object RequestService(Guid serviceGuid)
        {
            if (serviceGuid == typeof(IRibbonExtensibility).GUID)
                return CreateRibbonExtensibilityObject();
            return null;
        }

        void IEntryPoint.Initialize() { Initialize(); }
        void IEntryPoint.InitializeDataBindings() { InitializeDataBindings(); }
        void IEntryPoint.FinishInitialization() { FinishInitialization(); }
        void IEntryPoint.OnShutdown() { OnShutdown(); }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public interface IRibbonExtension { }

    public class RibbonUIEventArgs : EventArgs { }
    public class RibbonControlEventArgs : EventArgs { }
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public enum RibbonControlIdType { Custom = 0, Office = 1 }
    public enum RibbonBoxStyle { Horizontal = 0, Vertical = 1 }

    public sealed class RibbonPosition
    {
        internal RibbonPosition() { }
    }

    public sealed class RibbonPositionStatics
    {
        internal RibbonPositionStatics() { }
        public RibbonPosition AfterOfficeId(string officeId) { return new RibbonPosition(); }
        public RibbonPosition BeforeOfficeId(string officeId) { return new RibbonPosition(); }
    }

    public sealed class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
        public string OfficeId { get; set; }
    }

    public abstract class RibbonComponent
    {
        private bool m_bVisible = true;
        public string Name { get; set; }
        public object Tag { get; set; }
        public string Label { get; set; }
        public bool Visible { get { return m_bVisible; } set { m_bVisible = value; } }
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        public System.Drawing.Image Image { get; set; }
        public bool ShowImage { get; set; }
    }

    public class RibbonButton : RibbonControl
    {
        public event RibbonControlEventHandler Click;
        internal void PerformClick() { if (Click != null) Click(this, new RibbonControlEventArgs()); }
    }

    public class RibbonSeparator : RibbonControl { }

    public class RibbonBox : RibbonControl
    {
        private readonly List<RibbonControl> m_items = new List<RibbonControl>();
        public RibbonBoxStyle BoxStyle { get; set; }
        public IList<RibbonControl> Items { get { return m_items; } }
    }

    public class RibbonMenu : RibbonControl
    {
        private readonly List<RibbonControl> m_items = new List<RibbonControl>();
        public bool Dynamic { get; set; }
        public IList<RibbonControl> Items { get { return m_items; } }
        public event RibbonControlEventHandler ItemsLoading;
        internal void PerformItemsLoading() { if (ItemsLoading != null) ItemsLoading(this, new RibbonControlEventArgs()); }
    }

    public class RibbonGroup : RibbonComponent
    {
        private readonly List<RibbonControl> m_items = new List<RibbonControl>();
        public IList<RibbonControl> Items { get { return m_items; } }
        public RibbonPosition Position { get; set; }
    }

    public class RibbonTab : RibbonComponent
    {
        private readonly List<RibbonGroup> m_groups = new List<RibbonGroup>();
        private readonly RibbonControlId m_controlId = new RibbonControlId();
        public RibbonControlId ControlId { get { return m_controlId; } }
        public IList<RibbonGroup> Groups { get { return m_groups; } }
    }

    /// <summary>Creates the designer's controls; it also knows the ribbons the runtime has opened
    /// per window, which the ribbon collections look up.</summary>
    public sealed class RibbonFactory
    {
        private readonly RibbonPositionStatics m_position = new RibbonPositionStatics();
        internal readonly List<RibbonBase> m_lstOpenRibbons = new List<RibbonBase>();

        internal RibbonFactory() { }

        public RibbonPositionStatics RibbonPosition { get { return m_position; } }
        public RibbonTab CreateRibbonTab() { return new RibbonTab(); }
        public RibbonGroup CreateRibbonGroup() { return new RibbonGroup(); }
        public RibbonBox CreateRibbonBox() { return new RibbonBox(); }
        public RibbonButton CreateRibbonButton() { return new RibbonButton(); }
        public RibbonMenu CreateRibbonMenu() { return new RibbonMenu(); }
        public RibbonSeparator CreateRibbonSeparator() { return new RibbonSeparator(); }
    }

    public abstract class RibbonBase : Component, IRibbonExtension
    {
        private readonly List<RibbonTab> m_tabs = new List<RibbonTab>();

        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; private set; }
        public object Context { get; internal set; }
        public IRibbonUI RibbonUI { get; internal set; }
        /// <summary>The ribbon id of the window it was loaded for.</summary>
        public string RibbonId { get; internal set; }
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get { return m_tabs; } }

        public event RibbonUIEventHandler Load;
        public event EventHandler Close;

        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }

        internal void PerformLoad() { if (Load != null) Load(this, new RibbonUIEventArgs()); }
        internal void PerformClose() { if (Close != null) Close(this, EventArgs.Empty); }
    }

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory m_factory;
        private object m_context;

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            m_factory = factory;
        }

        /// <summary>The open ribbon of that type, for this collection's window (or the first one).</summary>
        protected T GetRibbon<T>() where T : RibbonBase
        {
            foreach (RibbonBase ribbon in m_factory.m_lstOpenRibbons)
                if (ribbon is T && (m_context == null || ribbon.Context == m_context))
                    return (T)ribbon;
            return null;
        }

        protected T GetRibbonContextCollection<T>(object context) where T : RibbonCollectionBase
        {
            T collection = (T)Activator.CreateInstance(typeof(T), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new object[] { m_factory }, null);
            collection.m_context = context;
            return collection;
        }
    }
}

namespace Microsoft.VisualStudio.Tools.Office.Runtime.Security
{
    public sealed class AddInSecurityEntry
    {
        public AddInSecurityEntry(Uri manifestLocation, string publicKey)
        {
            ManifestLocation = manifestLocation;
            PublicKey = publicKey;
        }
        public Uri ManifestLocation { get; private set; }
        public string PublicKey { get; private set; }
    }

    /// <summary>The trust inclusion list, kept where VSTO keeps it:
    /// HKCU\Software\Microsoft\VSTO\Security\Inclusion\{id} with the values Url and PublicKey.</summary>
    public static class UserInclusionList
    {
        private const string KeyPath = @"Software\Microsoft\VSTO\Security\Inclusion";

        public static void Add(AddInSecurityEntry entry)
        {
            Remove(entry.ManifestLocation);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath + @"\" + Guid.NewGuid().ToString("B")))
            {
                key.SetValue("Url", entry.ManifestLocation.ToString());
                key.SetValue("PublicKey", entry.PublicKey);
            }
        }

        public static void Remove(Uri manifestLocation)
        {
            using (RegistryKey list = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                foreach (string name in list.GetSubKeyNames())
                {
                    string url;
                    using (RegistryKey key = list.OpenSubKey(name))
                        url = key.GetValue("Url") as string;
                    if (url == manifestLocation.ToString())
                        list.DeleteSubKeyTree(name);
                }
            }
        }
    }
}
