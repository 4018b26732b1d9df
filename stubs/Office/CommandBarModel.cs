// Stand-in for Office's command bars behind the Microsoft.Office.Core interfaces: each Outlook
// window has its own CommandBars; toolbars hold buttons and popups; pressing a button raises Click.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;

namespace OfficeStandIn
{
    public class OfficeCommandBars : List<CommandBar>, CommandBars
    {
        public CommandBar this[object Index]
        {
            get { return Index is string ? this.FirstOrDefault(b => b.Name == (string)Index) : base[Convert.ToInt32(Index) - 1]; }
        }

        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            OfficeCommandBar bar = new OfficeCommandBar(this);
            bar.Name = Name as string;
            if (Position is MsoBarPosition || Position is int) bar.Position = (MsoBarPosition)Convert.ToInt32(Position);
            Add(bar);
            return bar;
        }

        /// <summary>The control whose Caption (without '&amp;' and surrounding blanks) is the key, in any bar or popup.</summary>
        public CommandBarControl FindControl(string key)
        {
            foreach (OfficeCommandBar bar in this)
            {
                CommandBarControl c = bar.OwnControls.Find(key);
                if (c != null) return c;
            }
            return null;
        }

        public IEnumerable<string> Describe()
        {
            foreach (OfficeCommandBar bar in this)
            {
                yield return string.Format("toolbar \"{0}\" visible={1}", bar.Name, bar.Visible);
                foreach (string line in bar.OwnControls.Describe("  "))
                    yield return line;
            }
        }
    }

    public class OfficeCommandBar : CommandBar
    {
        private readonly OfficeCommandBars m_owner;
        internal readonly OfficeCommandBarControls OwnControls;

        internal OfficeCommandBar(OfficeCommandBars owner)
        {
            m_owner = owner;
            OwnControls = new OfficeCommandBarControls();
            Position = MsoBarPosition.msoBarTop;
        }

        public string Name { get; set; }
        public CommandBarControls Controls { get { return OwnControls; } }
        public MsoBarPosition Position { get; set; }
        public int RowIndex { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Visible { get; set; }

        public void Delete() { m_owner.Remove(this); }
    }

    public class OfficeCommandBarControls : List<OfficeCommandBarControl>, CommandBarControls
    {
        public CommandBarControl this[object Index] { get { return base[Convert.ToInt32(Index) - 1]; } }

        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            MsoControlType type = (Type is MsoControlType || Type is int) ? (MsoControlType)Convert.ToInt32(Type) : MsoControlType.msoControlButton;
            OfficeCommandBarControl c = type == MsoControlType.msoControlPopup
                ? (OfficeCommandBarControl)new OfficeCommandBarPopup()
                : new OfficeCommandBarButton();
            c.Parameter = Parameter as string;
            if (Before is int) Insert(Math.Min(Count, (int)Before - 1), c); else Add(c);
            return c;
        }

        internal CommandBarControl Find(string key)
        {
            foreach (OfficeCommandBarControl c in this)
            {
                if (key != null && (c.Caption ?? "").Replace("&", "").Trim() == key) return c;
                OfficeCommandBarPopup popup = c as OfficeCommandBarPopup;
                CommandBarControl inner = popup == null ? null : popup.OwnControls.Find(key);
                if (inner != null) return inner;
            }
            return null;
        }

        internal IEnumerable<string> Describe(string indent)
        {
            foreach (OfficeCommandBarControl c in this)
            {
                yield return string.Format("{0}{1} \"{2}\" visible={3} enabled={4}", indent, c is OfficeCommandBarPopup ? "popup" : "button", (c.Caption ?? "").Trim(), c.Visible, c.Enabled);
                OfficeCommandBarPopup popup = c as OfficeCommandBarPopup;
                if (popup != null)
                    foreach (string line in popup.OwnControls.Describe(indent + "  "))
                        yield return line;
            }
        }
    }

    public abstract class OfficeCommandBarControl : CommandBarControl
    {
        protected OfficeCommandBarControl()
        {
            Visible = true;
            Enabled = true;
        }

        public string Caption { get; set; }
        public string Parameter { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
    }

    public class OfficeCommandBarButton : OfficeCommandBarControl, CommandBarButton
    {
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>The user clicking the button.</summary>
        public void Press()
        {
            bool cancelDefault = false;
            if (Click != null) Click(this, ref cancelDefault);
        }
    }

    public class OfficeCommandBarPopup : OfficeCommandBarControl, CommandBarPopup
    {
        internal readonly OfficeCommandBarControls OwnControls;

        internal OfficeCommandBarPopup()
        {
            OwnControls = new OfficeCommandBarControls();
        }

        public CommandBarControls Controls { get { return OwnControls; } }
    }
}
