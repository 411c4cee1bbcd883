/*
 * Places a control in a parent, below every child already there. It adds the control, then takes
 * the lowest bottom edge among the other children, starting from MarginTop, and adds Ident. The
 * left edge is fixed at 210, and the width stretches to the parent width minus 210 and LeftIdent.
 * For example, child bottoms of 40 and 65 give Top 70, and a parent width of 400 gives Width 165;
 * an empty parent gives Top 15. Any failure is rethrown with the field's short name.
 */
using System;
using System.Windows.Forms;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter.FormBuilder
{
    public class TControlPlacer : IControlPlacer
    {
        public const int MarginTop = 10;
        public const int Ident = 5;
        public const int LeftIdent = 25;

        #region IControlPlacer Members

        public void PlaceControl(Control control,  Control ParentControl,  TAttributeView attributeView)
        {
            ParamMissedException.CheckParam(control, "control");
            ParamMissedException.CheckParam(ParentControl, "ParentControl");
            ParamMissedException.CheckParam(attributeView,"attributeView");
            try
            {
                ParentControl.Controls.Add(control);
                int heightControlParent = MarginTop; // верхняя граница размещения контрола
                // размещаем контрол ниже всех уже добавленных контролов
                foreach (Control myControl in ParentControl.Controls)
                {
                    if (!(myControl == control))
                    {
                        if (heightControlParent < myControl.Top + myControl.Height)
                            heightControlParent = myControl.Top + myControl.Height;
                    }
                }
                heightControlParent += Ident;
                control.Left = 210;
                control.Width = ParentControl.Width - control.Left - LeftIdent;
                // A computed width of exactly zero, when the parent is 235 wide, is replaced by 50
                // so the control stays visible.
                if (control.Width == 0)
                    control.Width = 50;
                control.Top = heightControlParent;
            }
            catch (Exception ex)
            {
                throw new TracedException("При расположении контрола для поля '{0}' произошла ошибка.", attributeView.ShortName, ex);
            }
        }

        #endregion
    }
}
