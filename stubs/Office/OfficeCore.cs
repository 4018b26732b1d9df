// Stand-in for the Office core interop assembly (Microsoft.Office.Core): command bars with their
// Click event, the Mso enums with Office's values, and the ribbon callback interfaces. The objects
// behind the command bar interfaces are in CommandBarModel.cs.
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4, msoBarPopup = 5, msoBarMenuBar = 6 }
    public enum MsoControlType { msoControlCustom = 0, msoControlButton = 1, msoControlEdit = 2, msoControlDropdown = 3, msoControlComboBox = 4, msoControlPopup = 10 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public interface _CommandBars : IEnumerable
    {
        CommandBar this[object Index] { get; }
        CommandBar Add(object Name, object Position, object MenuBar, object Temporary);
    }
    public interface CommandBars : _CommandBars { }

    public interface CommandBar
    {
        string Name { get; set; }
        CommandBarControls Controls { get; }
        MsoBarPosition Position { get; set; }
        int RowIndex { get; set; }
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        bool Visible { get; set; }
        void Delete();
    }
    public interface CommandBarControls : IEnumerable
    {
        CommandBarControl this[object Index] { get; }
        CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary);
    }
    public interface CommandBarControl
    {
        string Caption { get; set; }
        string Parameter { get; set; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
    }
    public interface _CommandBarButton : CommandBarControl { }
    public interface _CommandBarButtonEvents_Event
    {
        event _CommandBarButtonEvents_ClickEventHandler Click;
    }
    public interface CommandBarButton : _CommandBarButton, _CommandBarButtonEvents_Event { }
    public interface CommandBarPopup : CommandBarControl
    {
        CommandBarControls Controls { get; }
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }
    [Guid("000C0396-0000-0000-C000-000000000046")]
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }
}
