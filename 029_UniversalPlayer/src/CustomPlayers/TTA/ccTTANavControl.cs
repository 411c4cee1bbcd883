/*
 * Adapts the check-navigation bar to a TTTAPlayer. During training, Finish becomes a jump to the
 * extra questions, enabled only once every training question is answered. Otherwise prev and next
 * are hidden and Finish asks for confirmation.
 */
using System;
using Campus.Learning.UniversalPlayer.CustomPlayers.TT;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TTA
{
    public class ccTTANavControl : ccNavigateControlWithCheck
    {
        public ccTTANavControl(IUniversalPlayer player)
            : base(player)
        { }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The player must be a TTTAPlayer; the as-cast gives null otherwise.
            if ((_player as TTTAPlayer).IsTraining())
            {
                _butFinish.Enabled = (_player as TTTAPlayer).IsAllTrainingAnswered();
                _butFinish.Text = "Перейти к дополнительным вопросам";
                _butFinish.OnClientClick = "";
            }
            else
            {
                _butPrev.Visible = false;
                _butNext.Visible = false;
                _butFinish.OnClientClick = "return ConfirmFinish(null, 'Подождите! Проводится оценка результов занятия.');";
            }
        }
    }
}
