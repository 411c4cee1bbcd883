/*
 * Base navigation bar for the universal player. On Init it builds prev and next buttons when the
 * menu has more than one entry, then the subclasses' extra buttons, then a finish button with a
 * client-side confirmation. Clicks go to the player's navigator or to its Finish. The buttons
 * exist only after OnInit, so subclasses must use them after calling base.OnInit.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.Common;

namespace Campus.Learning.UniversalPlayer.Menu
{
    public class ccNavigateControl : WebControl
    {
        protected readonly IUniversalPlayer _player;
        protected Button _butPrev;
        protected Button _butNext;
        protected Button _butFinish;

        public ccNavigateControl(IUniversalPlayer player)
        {
            if (player == null)
                throw new ArgumentNullException("player");

            _player = player;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            CreateButtons();
        }

        private void CreateButtons()
        {
            // The menu needs at least one item. A single top item with no children gets no prev or
            // next buttons, and those fields stay null.
            if (_player.GetMenuData().Length > 1 || _player.GetMenuData()[0].Children.Length > 0)
            {
                _butPrev = new Button() { ID = "movePrev", CssClass = "movePrev button", OnClientClick = "ChangeCurrentNode()", Text = "< Назад" };
                Controls.Add(_butPrev);

                _butNext = new Button() { ID = "moveNext", CssClass = "moveNext button", Text = "Вперед >", OnClientClick = "ChangeCurrentNode()" };
                Controls.Add(_butNext);

                _butPrev.Click += new EventHandler(_butPrev_Click);
                _butNext.Click += new EventHandler(_butNext_Click);
            }

            // Subclass buttons are placed between the navigation buttons and the finish button,
            // which does not exist yet at this point.
            AddNonStandartButtons();

            _butFinish = new Button() { ID = "finishTest", CssClass = "finishTest button", Text = "Закончить" };
                // When ConfirmFinish returns false, the postback is cancelled and the Click
                // handler does not run.
                _butFinish.OnClientClick = "return ConfirmFinish();";

            Controls.Add(_butFinish);

            _butFinish.Click += new EventHandler(_butFinish_Click);
        }

        /// <summary>
        /// Расширяет список стандартных кнопок (необходим наследникам)
        /// </summary>
        protected virtual void AddNonStandartButtons()
        {
            
        }

        /// <summary>
        /// Virtual so subclasses can replace finishing, for example with an event.
        /// </summary>
        protected virtual void _butFinish_Click(object sender, EventArgs e)
        {
            _player.Finish();
        }

        private void _butNext_Click(object sender, EventArgs e)
        {
            _player.Navigator.MoveNext(null);
        }

        private void _butPrev_Click(object sender, EventArgs e)
        {
            _player.Navigator.MovePrev(null);
        }
    }
}
