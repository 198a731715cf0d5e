// Stand-in for the Add-in Express ribbon components (namespace AddinExpress.MSO): the ribbon tab, its
// groups and controls, with the properties and events the project's designer code sets. They hold
// what is set; a control raises its OnClick/OnAction when the host clicks it
// (ADXAddinModule.ClickRibbonControl). No ribbon is drawn.
namespace AddinExpress.MSO
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXRibbonOnActionSelected_EventHandler(object sender, IRibbonControl Control, string selectedId, int selectedIndex);
    public delegate void ADXBackstage_EventHandler(object sender, object context);

    public enum ADXRibbons
    {
        msrExcelWorkbook
    }

    public enum ADXRibbonXControlSize
    {
        Large = 1
    }

    /// <summary>
    /// The control handed to a ribbon event handler.
    /// </summary>
    public interface IRibbonControl
    {
    }

    /// <summary>
    /// What every ribbon component holds.
    /// </summary>
    public abstract class ADXRibbonControl : Component, IRibbonControl
    {
        protected ADXRibbonControl()
        {
        }

        protected ADXRibbonControl(IContainer container)
        {
            container.Add(this);
        }

        public string Id { get; set; }

        public string Caption { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;

        public ADXRibbons Ribbons { get; set; }

        public ADXRibbonXControlSize Size { get; set; }

        public int Image { get; set; } = -1;

        public ImageList ImageList { get; set; }

        public string ImageMso { get; set; }

        public Color ImageTransparentColor { get; set; }

        /// <summary>
        /// Raises this control's event if target (the module's field) or name (an Id) means it or
        /// one of its items; false when it is not meant.
        /// </summary>
        internal virtual bool Click(object target, string name)
        {
            return false;
        }

        protected bool IsNamed(ADXRibbonControl control, object target, string name)
        {
            return control == target || control.Id == name;
        }

        /// <summary>
        /// Enabled and visible, and so is every control that holds it: as in Excel, a disabled or
        /// hidden tab, group, menu or split button takes the controls in it along.
        /// </summary>
        internal bool CanClick
        {
            get
            {
                return this.Enabled && this.Visible && (this.Container == null || this.Container.Components.OfType<ADXRibbonControl>()
                    .Where(holder => ControlsOf(holder)?.Contains(this) == true).All(holder => holder.CanClick));
            }
        }

        private static List<ADXRibbonControl> ControlsOf(ADXRibbonControl control)
        {
            return (control as ADXRibbonTab)?.Controls ?? (control as ADXRibbonGroup)?.Controls
                ?? (control as ADXRibbonMenu)?.Controls ?? (control as ADXRibbonSplitButton)?.Controls;
        }
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container) : base(container)
        {
        }

        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonGroup : ADXRibbonControl
    {
        public ADXRibbonGroup(IContainer container) : base(container)
        {
        }

        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonMenu : ADXRibbonControl
    {
        public ADXRibbonMenu(IContainer container) : base(container)
        {
        }

        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonMenuSeparator : ADXRibbonControl
    {
        public ADXRibbonMenuSeparator(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonLabel : ADXRibbonControl
    {
        public ADXRibbonLabel(IContainer container) : base(container)
        {
        }
    }

    /// <summary>
    /// An entry of a gallery or drop-down; clicking it selects it in its owner.
    /// </summary>
    public class ADXRibbonItem : ADXRibbonControl
    {
        public ADXRibbonItem()
        {
        }

        public ADXRibbonItem(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonButton : ADXRibbonControl
    {
        public ADXRibbonButton(IContainer container) : base(container)
        {
        }

        public bool Pressed { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;

        internal override bool Click(object target, string name)
        {
            if (!this.IsNamed(this, target, name))
            {
                return false;
            }
            if (this.CanClick)
            {
                this.Press();
                this.OnClick?.Invoke(this, this, this.Pressed);
            }
            return true;
        }

        /// <summary>
        /// A plain button keeps its state when clicked.
        /// </summary>
        protected virtual void Press()
        {
        }
    }

    public class ADXRibbonCheckBox : ADXRibbonButton
    {
        public ADXRibbonCheckBox(IContainer container) : base(container)
        {
        }

        /// <summary>
        /// A click toggles the check box; the handler gets the new state.
        /// </summary>
        protected override void Press()
        {
            this.Pressed = !this.Pressed;
        }
    }

    public class ADXRibbonSplitButton : ADXRibbonButton
    {
        public ADXRibbonSplitButton(IContainer container) : base(container)
        {
        }

        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonGallery : ADXRibbonControl
    {
        public ADXRibbonGallery(IContainer container) : base(container)
        {
        }

        public List<ADXRibbonItem> Items { get; } = new List<ADXRibbonItem>();

        public int Columns { get; set; }

        public int Rows { get; set; }

        public int ItemHeight { get; set; }

        public int ItemWidth { get; set; }

        public bool ShowItemCaption { get; set; }

        public event ADXRibbonOnActionSelected_EventHandler OnAction;

        internal override bool Click(object target, string name)
        {
            int index = this.Items.FindIndex(item => this.IsNamed(item, target, name));
            if (index < 0)
            {
                return false;
            }
            if (this.CanClick)
            {
                this.OnAction?.Invoke(this, this, this.Items[index].Id, index);
            }
            return true;
        }
    }

    public class ADXRibbonDropDown : ADXRibbonControl
    {
        public ADXRibbonDropDown(IContainer container) : base(container)
        {
        }

        public List<ADXRibbonItem> Items { get; } = new List<ADXRibbonItem>();

        public int SelectedItemIndex { get; set; }

        public bool ShowCaption { get; set; }

        public event ADXRibbonOnActionSelected_EventHandler OnAction;

        /// <summary>
        /// Selecting an item stores its index before the handler runs.
        /// </summary>
        internal override bool Click(object target, string name)
        {
            int index = this.Items.FindIndex(item => this.IsNamed(item, target, name));
            if (index < 0)
            {
                return false;
            }
            if (this.CanClick)
            {
                this.SelectedItemIndex = index;
                this.OnAction?.Invoke(this, this, this.Items[index].Id, index);
            }
            return true;
        }
    }

    public class ADXBackstageView : ADXRibbonControl
    {
        public ADXBackstageView(IContainer container) : base(container)
        {
        }

        public event ADXBackstage_EventHandler OnShow;

        public event ADXBackstage_EventHandler OnHide;
    }
}
