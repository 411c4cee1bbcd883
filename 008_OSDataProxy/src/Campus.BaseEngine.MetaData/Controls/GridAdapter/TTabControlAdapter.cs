/*
 * Builds an editing form for one entity view inside a WinForms container. The group factory makes
 * one container per attribute group, the control factory makes one editor per visible attribute,
 * and the control placer positions each editor, which then gets a right-aligned caption label on
 * its left. BuildGridInternal does all the work under a per-instance lock: it resets the group
 * factory, builds the group containers, walks the ordered attribute views to create or reuse
 * editors, sets their enabled state and focus, and finally tells the group factory that building
 * is done. The three collaborators are created lazily with default implementations unless they are
 * replaced through their setters. A LocationChanged handler keeps each label beside its editor
 * when the editor moves.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Utils;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.DataAccess;
using System.Windows.Forms;
using Campus.BaseEngine.MetaData.Controls.GridAdapter.FormBuilder;
using DevExpress.XtraEditors;
using Campus.BaseEngine.MetaData;
using DevExpress.XtraGrid.Views.Grid;
using Microsoft.Practices.CompositeUI;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
	public class TTabControlAdapter : TBaseGridAdapter<Control>
    {
        /// <summary>
        /// Caption of the group that collects visible attribute views with no group of their own. A
        /// group whose ShortName equals this text shares the same container.
        /// </summary>
        public const string MainGroupName = "Общие";

        private IControlPlacer _ControlPlacer = null;
        private IGroupControlsFactory _GroupControlsFactory = null;
        private IControlFactory _ControlFactory = null;
        /// <summary>
        /// Per-instance lock, so two builds on the same adapter run one after another, while builds
        /// on different adapters can overlap.
        /// </summary>
        private object SyncObject = new object();

        public TTabControlAdapter()
        {

        }

        /// <summary>
        /// Resolved from the service provider on every access rather than cached.
        /// ApplyAdditionalConfiguration calls it once for each editor.
        /// </summary>
        private IControlConfiguratorManager ControlConfiguratorManager
        {
            get
            {
                return (IControlConfiguratorManager)serviceProvider.GetService(typeof(IControlConfiguratorManager));
            }
        }

        public TTabControlAdapter(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        /// <summary>
        /// Creates a TControlPlacer on first read. Assigning null makes the next read create a
        /// fresh default again; the same holds for the two factory properties below.
        /// </summary>
        public IControlPlacer ControlPlacer
        {
            get
            {
                if (_ControlPlacer == null)
                {
                    _ControlPlacer = new TControlPlacer();
                }
                return _ControlPlacer;
            }
            set
            {
                _ControlPlacer = value;
            }
        }



        public IGroupControlsFactory GroupControlsFactory
        {
            get
            {
                if (_GroupControlsFactory == null)
                {
                    _GroupControlsFactory = new TTabGroupsFactory();
                }
                return _GroupControlsFactory;
            }
            set
            {
                _GroupControlsFactory = value;
            }
        }


        /// <summary>
        /// The default TControlFactory receives the adapter's serviceProvider as it stands at the
        /// moment of the first read.
        /// </summary>
        public IControlFactory ControlFactory
        {
            get
            {
                if (_ControlFactory == null)
                {
                    _ControlFactory = new TControlFactory(this.serviceProvider);
                }
                return _ControlFactory;
            }
            set
            {
                _ControlFactory = value;
            }
        }

        protected override void BuildGridInternal(Control gridControl, EGridWorkMode GridWorkMode, TEntityView entityView)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            ParamMissedException.CheckParam(entityView, "entityView");
            lock (SyncObject)
            {
                IDataAccessService das = null;
                if (serviceProvider != null)
                {
                    das = (IDataAccessService)serviceProvider.GetService(typeof(IDataAccessService));
                }

                bool bFocusSetted = false;
                // The factory is reset at the start of every build, before BuildControls, because
                // the same cached instance serves every build of this adapter.
                GroupControlsFactory.Reset();
                try
                {
                    try
                    {
                        // Layout stays suspended for the whole build and is resumed in the finally
                        // block, so it is resumed even when a build error is rethrown.
                        gridControl.SuspendLayout();
                        {
                            List<string> groupsList = new List<string>(entityView.GetAttributeViewGroups().Length);
                            // The main group goes first, and only if at least one visible-for-edit
                            // attribute has no group; the loop stops at the first such attribute.
                            foreach (TAttributeView attrView in entityView.GetAttributeViews())
                            {
                                if (attrView.IsVisibleEdit && attrView.AttributeViewGroup == null)
                                {
                                    groupsList.Add(TTabControlAdapter.MainGroupName);
                                    break;
                                }
                            }
                            // Ordered groups follow, de-duplicated by ShortName. For example, an
                            // ungrouped visible attribute plus groups ordered "Адрес", "Прочее"
                            // give the containers "Общие", "Адрес", "Прочее". A group is added
                            // even when none of its attributes is visible.
                            foreach (TAttributeViewGroup attrViewGroup in entityView.GetAttributeGroupViewsOrdered())
                            {
                                if (!groupsList.Contains(attrViewGroup.ShortName))
                                {
                                    groupsList.Add(attrViewGroup.ShortName);
                                }
                            }
                            GroupControlsFactory.BuildControls(gridControl, groupsList.ToArray());
                        }
                        // ff makes the first visible editor take focus even if it ends up
                        // disabled; bFocusSetted then moves focus to the first enabled editor.
                        bool ff = true;
                        foreach (TAttributeView attrView
                            in entityView.GetAttributeViewsOrdered())
                        {
                            try
                            {
                                if (!attrView.IsVisibleEdit)
                                {
                                    continue;
                                }

                                // An editor whose Name matches the attribute's AppName anywhere
                                // under gridControl is reused as is. It gets no new placement,
                                // settings, handler or label, only the enabled state and focus
                                // handling below.
                                Control attrControl = FindExistsControl(gridControl, attrView.AttributeRow.AppName);
                                if (attrControl == null)
                                {
                                    attrControl = ControlFactory.CreateControl(attrView);
                                    // A null from the factory becomes an exception, which the
                                    // catch below wraps with the field name.
                                    if (attrControl == null)
                                    {
                                        throw new TracedException("Контрол не создан.");
                                    }
                                    string contrGroupName = TTabControlAdapter.MainGroupName;
                                    if (attrView.AttributeViewGroup != null)
                                    {
                                        contrGroupName = attrView.AttributeViewGroup.ShortName;
                                    }
                                    // Placement happens before the label is made, because the
                                    // label copies the editor's placed Top, Left and Height.
                                    ControlPlacer.PlaceControl(attrControl, GroupControlsFactory.
                                                                GetControlForGroupName(contrGroupName), attrView);
                                    if (!attrView.IsInitialSettingsNull())
                                    {
                                        ControlFactory.LoadObjectProperties(attrControl, attrView.InitialSettingsHash);
                                    }


                                    // Keeps the label built below aligned if the editor moves
                                    // later; see control_LocationChanged.
                                    attrControl.LocationChanged += new EventHandler(control_LocationChanged);

                                    LabelControl lb = new LabelControl();
                                    GroupControlsFactory.GetControlForGroupName(contrGroupName).Controls.Add(lb);

                                    lb.Text = attrView.ShortName;

                                    // The asterisk marks a required field and appears only in
                                    // Editable mode. A field counts as required when either the
                                    // view or the underlying attribute row is not nullable.
                                    if (!(attrView.IsNullable && attrView.AttributeRow.IsNullable))
                                    {
                                        if (GridWorkMode == EGridWorkMode.Editable)
                                        {
                                            lb.Text = lb.Text + "*";
                                        }
                                    }
                                    lb.AutoSize = true;
                                    lb.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
                                    lb.Top = attrControl.Top;
                                    lb.Left = 5;
                                    // The label spans from x=5 to 5 px before the editor. An
                                    // editor at Left 150 gives a label 140 wide that ends at 145,
                                    // and right alignment puts the text next to the editor.
                                    lb.Width = attrControl.Left - 10;
                                    lb.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                                    lb.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                                    lb.Height = attrControl.Height;
                                    // Tag links the label to its editor; control_LocationChanged
                                    // finds the label by this reference.
                                    lb.Tag = attrControl;
                                    lb.ToolTip = attrView.FullName;
                                }
                                if (ff)
                                {
                                    attrControl.Focus();
                                    ff = false;
                                }

                                // An editor is enabled only for a writable attribute in Editable
                                // mode.
                                bool bEnabled = ((!attrView.IsReadOnly) && (GridWorkMode == EGridWorkMode.Editable));

                                // When the configurator manager returns true it has handled the
                                // editor itself, and the adapter leaves Enabled untouched.
                                if (!ApplyAdditionalConfiguration(attrControl, attrView, GridWorkMode))
                                {
                                    attrControl.Enabled = bEnabled;
                                }

                                if (bEnabled && (!bFocusSetted))
                                {
                                    attrControl.Focus();
                                    bFocusSetted = true;
                                }



                            }
                            catch (Exception ex)
                            {
                                // A failure for one field stops the whole build. The outer catch
                                // wraps this exception once more under the general build message.
                                throw new TracedException(@"При создании контрола для поля '{0}' произошла ошибка.",
                                    attrView.ShortName, ex);
                            }
                        }
                        // Reached only when every attribute view was processed without an
                        // exception.
                        GroupControlsFactory.ControlBuildingFinished();
                    }
                    catch (Exception ex)
                    {
                        throw new TracedException("При построении контролов произошла ошибка.", ex);
                    }
                }
                finally
                {
                    gridControl.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Moves the first sibling whose Tag is the moved editor so that it keeps the editor's Top
        /// and ends 5 px to its left. An editor at Left 200 with a label 140 wide puts the label at
        /// Left 55. Only the editor's current parent is searched.
        /// </summary>
        private void control_LocationChanged(object sender, EventArgs e)
        {
            foreach (Control ctrl in ((Control)sender).Parent.Controls)
            {
                if (ctrl.Tag == sender)
                {
                    ctrl.Top = ((Control)sender).Top;
                    ctrl.Left = ((Control)sender).Left - ctrl.Width - 5;
                    break;
                }
            }
        }

        private bool ApplyAdditionalConfiguration(Control control, TAttributeView attrView
            , EGridWorkMode GridWorkMode)
        {
            return ControlConfiguratorManager.ApplyAdditionalConfiguration(control, attrView,
                GridWorkMode);
        }

        /// <summary>
        /// Depth-first, pre-order search by Name that starts with parentControl itself. It returns
        /// the first match, or null when nothing in the subtree matches.
        /// </summary>
        private Control FindExistsControl(Control parentControl, string AppName)
        {
            if (parentControl.Name == AppName)
            {
                return parentControl;
            }
            foreach (Control ctr in parentControl.Controls)
            {
                Control cf = FindExistsControl(ctr, AppName);
                if (cf != null)
                {
                    return cf;
                }
            }
            return null;
        }

        public override object GetDataSourceFromGrid(object gridControl)
        {
            throw new NotImplementedException();
        }
    }
}
