/*
 * Creates and tracks one TabPage per field group on a TabControl, and each new page holds a
 * scrollable container docked to fill it. Pages are matched by tab text, so an existing page with
 * the same text is reused rather than duplicated. Reset forgets the recorded names but leaves the
 * pages on the control. GetControlForGroupName returns the container that a group's fields should
 * go into.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Campus.BaseEngine.Utils;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.DataManage;
using DevExpress.XtraEditors;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter.FormBuilder
{
    public class TTabGroupsFactory : IGroupControlsFactory
    {
        #region Members
        private Dictionary<String, TabPage> Pages = new Dictionary<string, TabPage>();
        #endregion

        #region Public methods
        /// <summary>
        /// The parent must be a TabControl; any other control fails the cast.
        /// </summary>
        public void BuildControls(Control parentControl, String[] GroupsNames)
        {
            ParamMissedException.CheckParam(parentControl, "parentControl");
            TabControl tabControl = (TabControl)parentControl;

            foreach (String GroupName in GroupsNames)
            {
                AddGroup(tabControl, GroupName);
            }
        }

        /// <summary>
        /// Searches the existing tabs by text first, so a reused page keeps its contents and gets
        /// no new container.
        /// </summary>
        public void AddGroup(Control tabControl, String GroupName)
        {
            TabPage addedPage = null;
            foreach (TabPage page in ((TabControl)tabControl).TabPages)
            {
                if (page.Text == GroupName)
                {
                    addedPage = page;
                    break;
                }
            }
            if (addedPage == null)
            {
                addedPage = new TabPage(GroupName);
                ((TabControl)tabControl).TabPages.Add(addedPage);
                addedPage.Width = tabControl.Width;
                // The container fills the page and takes the tab control's background colour.
                XtraScrollableControl container = new XtraScrollableControl();
                container.Dock = DockStyle.Fill;
                container.BackColor = tabControl.BackColor;
                addedPage.Controls.Add(container);
                container.Invalidate();
            }
            // Dictionary.Add throws ArgumentException on a duplicate key. A name repeated in one
            // batch, or a second build without Reset, therefore throws.
            Pages.Add(GroupName, addedPage);
        }

        public void ControlBuildingFinished() { }

        public Control GetControlForGroupName(String GroupName)
        {
            if (!this.Pages.ContainsKey(GroupName))
            {
                throw new TracedException("Контрол для группы полей с наименованием '{0}' не найден.", GroupName);
            }
            Control PageControl = Pages[GroupName];
            // A single child docked to fill the page is treated as the container and returned; a
            // page with any other contents is returned itself.
            if (PageControl.Controls.Count == 1 && PageControl.Controls[0].Dock == DockStyle.Fill)
            {
                return PageControl.Controls[0];
            }
            return Pages[GroupName];
        }
        #region IGroupControlsFactory Members
        /// <summary>
        /// Only the name map is cleared; the tab pages stay on the control and are matched by text
        /// again on the next build.
        /// </summary>
        public void Reset()
        {
            this.Pages.Clear();
        }
        #endregion
        #endregion
    }
}
