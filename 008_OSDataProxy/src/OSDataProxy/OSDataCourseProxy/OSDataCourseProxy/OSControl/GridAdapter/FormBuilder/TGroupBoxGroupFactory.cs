using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter.FormBuilder
{
    /// <summary>
    /// Фабрика, создающая контрол GroupBox, в котором отображается группа атрибутов.
    /// </summary>
    public class TGroupBoxGroupFactory : IGroupControlsFactory
    {
        /// <summary>
        /// Group boxes are keyed by group name, so names must be unique. A repeated name throws
        /// from Dictionary.Add, and an unknown name throws from GetControlForGroupName.
        /// </summary>
        private Dictionary<string, GroupBox> Items = new Dictionary<string, GroupBox>();

        #region IGroupBuilder Members

        /// <summary>
        /// Конструирует GroupBox для заданной родительской формы с именами групп атрибутов, переданными в параметре GroupsNames.
        /// </summary>
        /// <param name="parentControl">Родительская форма, для которой конструируется списков GroupBox'ов</param>
        /// <param name="GroupsNames">Массив групп атрибутов, для которых конструируется список GroupBox'ов</param>
        public void BuildControls(System.Windows.Forms.Control parentControl, string[] GroupsNames)
        {
            ParamMissedException.CheckParam(parentControl, "parentControl");
            ParamMissedException.CheckParam(GroupsNames, "GroupsNames");
            foreach (string GroupName in GroupsNames)
            {
                AddGroup(parentControl,GroupName);
            }
        }

        public System.Windows.Forms.Control GetControlForGroupName(string GroupName)
        {
            return Items[GroupName];
        }

        /// <summary>
        /// Only forgets the boxes. They stay on their parent control.
        /// </summary>
        public void Reset()
        {
            Items.Clear();
        }

        #endregion

         /// <summary>
        /// Добавление неизвестной сразу группы
        /// </summary>
        /// <param name="GroupName">Название создаваемой группы</param>
        /// <param name="ParentControl">Родительский объект</param>
        public void AddGroup(Control ParentControl, String GroupName)
        {
            GroupBox oTabPage = new GroupBox();
            oTabPage.Text = GroupName;
            oTabPage.Parent = ParentControl;
            oTabPage.Dock = DockStyle.Top;
            oTabPage.Width = ParentControl.Width;
            ParentControl.Controls.Add(oTabPage);
            // Controls docked to the top are laid out in reverse z-order. Bringing each new box to
            // the front places it below the ones added earlier, so groups appear in the order
            // given.
            oTabPage.BringToFront();
            Items.Add(GroupName, oTabPage);
        }

        /// <summary>
        /// Run after all controls are placed. Each box is shrunk to fit its children.
        /// </summary>
        public void ControlBuildingFinished()
        {
            foreach (var pair in Items)
            {
                pair.Value.Height = CalcMinSize(pair.Value);
            }
        }

        private int CalcMinSize(GroupBox value)
        {
            int right = 0;
            int bottom = 0;
            foreach (Control c in value.Controls)
            {
                if (bottom < c.Top + c.Height)
                    bottom = c.Top + c.Height;
                if (right < c.Left + c.Width)
                    right = c.Left + c.Width;
            }
            // A child bottom of 120 gives a height of 130. An empty box gets 10.
            return bottom + TControlPlacer.MarginTop;
        }
        
    }


}
