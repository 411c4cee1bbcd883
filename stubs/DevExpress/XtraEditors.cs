// Stand-in for DevExpress XtraEditors (WinForms): TextEdit, LookUpEdit, LabelControl, XtraScrollableControl,
// their repository items (properties), lookup columns and the editors' Localizer; plus DevExpress.Utils
// (alignment, appearance, display format) and XtraLayout.LayoutControlGroup. Only the members that 008 and its
// host example (examples/MetaDataGridExample) call.
// The editors show through WinForms' own controls: TextEdit through a TextBox, LookUpEdit through a drop-down
// ComboBox over Properties.DataSource (opening it raises QueryPopUp first), LabelControl is a Label. EditValue is the
// text of the TextBox, or the ValueMember of the ComboBox's selected item (a host binds it to a row's column).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TextEdit : Control
    {
        private readonly RepositoryItemTextEdit properties;
        protected readonly Control editor;
        private object editValue;
        private bool showingValue;

        public TextEdit()
        {
            properties = CreateRepositoryItem();
            properties.OwnerEdit = this;
            editor = CreateEditor();
            editor.Dock = DockStyle.Fill;
            Controls.Add(editor);
        }

        public RepositoryItemTextEdit Properties
        {
            get { return properties; }
        }

        /// <summary>The editor's value (a bindable property); null or DBNull shows as empty.</summary>
        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                ShowEditValue();
                if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler EditValueChanged;

        /// <summary>As DevExpress' editors: 100 x 20 unless set.</summary>
        protected override Size DefaultSize
        {
            get { return new Size(100, 20); }
        }

        protected virtual RepositoryItemTextEdit CreateRepositoryItem()
        {
            return new RepositoryItemTextEdit();
        }

        protected virtual Control CreateEditor()
        {
            TextBox textBox = new TextBox();
            textBox.TextChanged += (s, e) => { if (!showingValue) EditValue = textBox.Text; };
            return textBox;
        }

        /// <summary>Puts EditValue into the WinForms control (text for a TextBox).</summary>
        protected void ShowEditValue()
        {
            showingValue = true;
            try
            {
                ShowEditValue(editValue == DBNull.Value ? null : editValue);
            }
            finally
            {
                showingValue = false;
            }
        }

        protected virtual void ShowEditValue(object value)
        {
            editor.Text = Convert.ToString(value);
        }

        /// <summary>A list control takes its items when it gets a BindingContext: the value is shown again then.</summary>
        protected override void OnBindingContextChanged(EventArgs e)
        {
            base.OnBindingContextChanged(e);
            ShowEditValue();
        }

        /// <summary>Applies the properties to the WinForms control that shows the editor.</summary>
        protected internal virtual void OnPropertiesChanged()
        {
            TextBox textBox = (TextBox)editor;
            textBox.ReadOnly = properties.ReadOnly;
            textBox.MaxLength = properties.MaxLength > 0 ? properties.MaxLength : 32767;
        }
    }

    public class LookUpEdit : TextEdit
    {
        public new RepositoryItemLookUpEdit Properties
        {
            get { return (RepositoryItemLookUpEdit)base.Properties; }
        }

        /// <summary>Raised before the list opens (the handlers of Properties.QueryPopUp).</summary>
        public event CancelEventHandler QueryPopUp
        {
            add { Properties.QueryPopUp += value; }
            remove { Properties.QueryPopUp -= value; }
        }

        protected override RepositoryItemTextEdit CreateRepositoryItem()
        {
            return new RepositoryItemLookUpEdit();
        }

        protected override Control CreateEditor()
        {
            ComboBox comboBox = new ComboBox();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.DropDown += (s, e) => OnDropDown();
            comboBox.SelectionChangeCommitted += (s, e) => EditValue = comboBox.SelectedValue;
            return comboBox;
        }

        /// <summary>The value is the ValueMember of the list item; no item is selected for null or an unknown value.</summary>
        protected override void ShowEditValue(object value)
        {
            ComboBox comboBox = (ComboBox)editor;
            if (value == null || comboBox.DataSource == null || comboBox.ValueMember == "")
                comboBox.SelectedIndex = -1;
            else
                comboBox.SelectedValue = value;
        }

        private void OnDropDown()
        {
            CancelEventArgs e = new CancelEventArgs();
            Properties.RaiseQueryPopUp(this, e);
            if (e.Cancel) ((ComboBox)editor).DroppedDown = false;
        }

        protected internal override void OnPropertiesChanged()
        {
            ComboBox comboBox = (ComboBox)editor;
            comboBox.Enabled = !Properties.ReadOnly;
            if (!ReferenceEquals(comboBox.DataSource, Properties.DataSource))
            {
                comboBox.ValueMember = "";
                comboBox.DataSource = Properties.DataSource;
            }
            comboBox.DisplayMember = HasMember(Properties.DisplayMember) ? Properties.DisplayMember : "";
            comboBox.ValueMember = HasMember(Properties.ValueMember) ? Properties.ValueMember : "";
            ShowEditValue();
        }

        private bool HasMember(string name)
        {
            return !string.IsNullOrEmpty(name) && Properties.DataSource != null
                && ListBindingHelper.GetListItemProperties(Properties.DataSource).Find(name, true) != null;
        }
    }

    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    public class LabelControl : Label
    {
        private bool autoSize;
        private LabelAutoSizeMode autoSizeMode;
        private ToolTip toolTip;

        public LabelControl()
        {
            Appearance = new AppearanceObject();
            Appearance.TextOptions.Changed += (s, e) => TextAlign = Align(Appearance.TextOptions.HAlignment, Appearance.TextOptions.VAlignment);
        }

        public AppearanceObject Appearance { get; private set; }

        /// <summary>Vertical: the width stays as set, the text wraps.</summary>
        public override bool AutoSize
        {
            get { return autoSize; }
            set { autoSize = value; base.AutoSize = autoSize && autoSizeMode != LabelAutoSizeMode.Vertical && autoSizeMode != LabelAutoSizeMode.None; }
        }

        public LabelAutoSizeMode AutoSizeMode
        {
            get { return autoSizeMode; }
            set { autoSizeMode = value; AutoSize = autoSize; }
        }

        public string ToolTip
        {
            get { return toolTip == null ? null : toolTip.GetToolTip(this); }
            set
            {
                if (toolTip == null) toolTip = new ToolTip();
                toolTip.SetToolTip(this, value);
            }
        }

        private static ContentAlignment Align(HorzAlignment h, VertAlignment v)
        {
            int column = h == HorzAlignment.Far ? 2 : h == HorzAlignment.Center ? 1 : 0;
            int row = v == VertAlignment.Bottom ? 2 : v == VertAlignment.Center ? 1 : 0;
            return (ContentAlignment)(1 << (row * 4 + column));
        }
    }

    public class XtraScrollableControl : ScrollableControl
    {
        public XtraScrollableControl()
        {
            AutoScroll = true;
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component
    {
        private bool readOnly;

        public string Name { get; set; }
        public object Tag { get; set; }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; OnPropertiesChanged(); }
        }

        /// <summary>The stand-alone editor these properties belong to (null for a grid's repository item).</summary>
        internal XtraEditors.TextEdit OwnerEdit { get; set; }

        protected void OnPropertiesChanged()
        {
            if (OwnerEdit != null) OwnerEdit.OnPropertiesChanged();
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int maxLength;

        public int MaxLength
        {
            get { return maxLength; }
            set { maxLength = value; OnPropertiesChanged(); }
        }

        public string NullText { get; set; }
    }

    public class RepositoryItemLookUpEdit : RepositoryItemTextEdit
    {
        private object dataSource;
        private string valueMember = "", displayMember = "";

        public RepositoryItemLookUpEdit()
        {
            Columns = new LookUpColumnInfoCollection();
            NullText = Localizer.Active.GetLocalizedString(StringId.LookUpEditValueIsNull);
        }

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; OnPropertiesChanged(); }
        }

        public string ValueMember
        {
            get { return valueMember; }
            set { valueMember = value ?? ""; OnPropertiesChanged(); }
        }

        public string DisplayMember
        {
            get { return displayMember; }
            set { displayMember = value ?? ""; OnPropertiesChanged(); }
        }

        /// <summary>Columns of the drop-down list.</summary>
        public LookUpColumnInfoCollection Columns { get; private set; }

        public event CancelEventHandler QueryPopUp;

        /// <summary>Raises QueryPopUp for the editor that is opening its list.</summary>
        internal void RaiseQueryPopUp(object editor, CancelEventArgs e)
        {
            if (QueryPopUp != null) QueryPopUp(editor, e);
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public class LookUpColumnInfo
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
    }

    public class LookUpColumnInfoCollection : Collection<LookUpColumnInfo>
    {
    }

    public enum StringId
    {
        None, CaptionError, InvalidValueText, CheckChecked, CheckUnchecked, CheckIndeterminate, DateEditToday, DateEditClear,
        OK, Cancel, NavigatorFirstButtonHint, NavigatorPreviousButtonHint, NavigatorPreviousPageButtonHint, NavigatorNextButtonHint,
        NavigatorNextPageButtonHint, NavigatorLastButtonHint, NavigatorAppendButtonHint, NavigatorRemoveButtonHint,
        NavigatorEditButtonHint, NavigatorEndEditButtonHint, NavigatorCancelEditButtonHint, NavigatorTextStringFormat,
        PictureEditMenuCut, PictureEditMenuCopy, PictureEditMenuPaste, PictureEditMenuDelete, PictureEditMenuLoad,
        PictureEditMenuSave, PictureEditOpenFileFilter, PictureEditSaveFileFilter, PictureEditOpenFileTitle,
        PictureEditSaveFileTitle, PictureEditOpenFileError, PictureEditOpenFileErrorCaption, LookUpEditValueIsNull,
        LookUpInvalidEditValueType, MaskBoxValidateError, UnknownPictureFormat, DataEmpty, NotValidArrayLength,
        ImagePopupEmpty, ImagePopupPicture, ColorTabCustom, ColorTabWeb, ColorTabSystem, CalcButtonMC, CalcButtonMR,
        CalcButtonMS, CalcButtonMx, CalcButtonSqrt, CalcButtonBack, CalcButtonCE, CalcButtonC, CalcError
    }

    /// <summary>Texts of the editors; Active is the localizer in use. The base one answers with the text's name.</summary>
    public class Localizer
    {
        private static Localizer active = new Localizer();

        public static Localizer Active
        {
            get { return active; }
            set { active = value ?? new Localizer(); }
        }

        public virtual string GetLocalizedString(StringId id)
        {
            return id.ToString();
        }
    }
}

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }

    public enum VertAlignment { Default, Top, Center, Bottom }

    public class TextOptions
    {
        private HorzAlignment hAlignment;
        private VertAlignment vAlignment;

        public HorzAlignment HAlignment
        {
            get { return hAlignment; }
            set { hAlignment = value; OnChanged(); }
        }

        public VertAlignment VAlignment
        {
            get { return vAlignment; }
            set { vAlignment = value; OnChanged(); }
        }

        internal event EventHandler Changed;

        private void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }

    public class AppearanceObject
    {
        public AppearanceObject()
        {
            TextOptions = new TextOptions();
        }

        public TextOptions TextOptions { get; private set; }
    }

    /// <summary>Display format of a column (a .NET format string).</summary>
    public class FormatInfo
    {
        public FormatInfo()
        {
            FormatString = "";
        }

        public string FormatString { get; set; }
    }
}

namespace DevExpress.XtraLayout
{
    /// <summary>A group of a layout (no member is called).</summary>
    public class LayoutControlGroup
    {
    }
}
