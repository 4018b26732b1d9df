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

        /// <summary>The control whose Tag or Caption (without '&amp;' and surrounding blanks) is the key, in any bar or popup.</summary>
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
            OwnControls = new OfficeCommandBarControls(this);
            Position = MsoBarPosition.msoBarTop;
        }

        public string Name { get; set; }
        public CommandBarControls Controls { get { return OwnControls; } }
        public MsoBarPosition Position { get; set; }
        public MsoBarProtection Protection { get; set; }
        public int RowIndex { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }

        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
        {
            return OwnControls.Find(Tag as string);
        }

        public void Delete() { m_owner.Remove(this); }
    }

    public class OfficeCommandBarControls : List<OfficeCommandBarControl>, CommandBarControls
    {
        private readonly object m_parent;
        internal OfficeCommandBarControls(object parent) { m_parent = parent; }

        public CommandBarControl this[object Index] { get { return base[Convert.ToInt32(Index) - 1]; } }

        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            MsoControlType type = (Type is MsoControlType || Type is int) ? (MsoControlType)Convert.ToInt32(Type) : MsoControlType.msoControlButton;
            OfficeCommandBarControl c = type == MsoControlType.msoControlPopup
                ? (OfficeCommandBarControl)new OfficeCommandBarPopup(this, m_parent)
                : new OfficeCommandBarButton(this, m_parent, type);
            c.Parameter = Parameter as string;
            if (Before is int) Insert(Math.Min(Count, (int)Before - 1), c); else Add(c);
            return c;
        }

        internal CommandBarControl Find(string key)
        {
            foreach (OfficeCommandBarControl c in this)
            {
                if (key != null && (c.Tag == key || (c.Caption ?? "").Replace("&", "").Trim() == key)) return c;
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
                yield return string.Format("{0}{1} \"{2}\" tag={3} visible={4} enabled={5}", indent, c is OfficeCommandBarPopup ? "popup" : "button", (c.Caption ?? "").Trim(), c.Tag, c.Visible, c.Enabled);
                OfficeCommandBarPopup popup = c as OfficeCommandBarPopup;
                if (popup != null)
                    foreach (string line in popup.OwnControls.Describe(indent + "  "))
                        yield return line;
            }
        }
    }

    public abstract class OfficeCommandBarControl : CommandBarControl
    {
        private readonly OfficeCommandBarControls m_owner;

        protected OfficeCommandBarControl(OfficeCommandBarControls owner, object parent, MsoControlType type)
        {
            m_owner = owner;
            Parent = parent;
            Type = type;
            Visible = true;
            Enabled = true;
        }

        public string Caption { get; set; }
        public string Tag { get; set; }
        public string Parameter { get; set; }
        public string TooltipText { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public bool BeginGroup { get; set; }
        public MsoControlType Type { get; private set; }
        public object Parent { get; private set; }
        public void Delete(object Temporary) { m_owner.Remove(this); }
    }

    public class OfficeCommandBarButton : OfficeCommandBarControl, CommandBarButton
    {
        internal OfficeCommandBarButton(OfficeCommandBarControls owner, object parent, MsoControlType type) : base(owner, parent, type) { }

        public MsoButtonStyle Style { get; set; }
        public int FaceId { get; set; }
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

        internal OfficeCommandBarPopup(OfficeCommandBarControls owner, object parent) : base(owner, parent, MsoControlType.msoControlPopup)
        {
            OwnControls = new OfficeCommandBarControls(this);
        }

        public CommandBarControls Controls { get { return OwnControls; } }
    }
}
