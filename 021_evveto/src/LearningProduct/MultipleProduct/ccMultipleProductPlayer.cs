/*
 * Renders the choice step of a product made of alternative training products and routes the
 * learner onward. Assigning player runs CreateControls, which branches on the parent session's
 * child sessions and on the stored selection. With no children and nothing selected, it builds a
 * radio list whose values are prerequisite chains in the format MultipleProductParams parses. With
 * a selection, it redirects to the first product still to be taken. With an in-progress child, it
 * offers continue and reset buttons; otherwise it shows the latest result. The button handlers
 * store or clear the selection through MultipleProductPlayer and reload the parent session, so
 * CreateControls evaluates the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.Common;
using DevExpress.Web.ASPxEditors;
using Campus.Learning.Common.TableLoaders;
using Campus.BaseEngine.Utils.Settings;
using Campus.Learning.Common.Data;
using Campus.Learning.Web.Controls.LearningProduct;

namespace Campus.Learning.MultipleProduct
{
    public class ccMultipleProductPlayer : ccBaseLearningPlayerControl
    {
        public ccMultipleProductPlayer(TController Controller)
        {
            this.Controller = Controller;
        }
        public override ILearningProductPlayer player
        {
            get
            {
                return base.player;
            }
            set
            {
                base.player = value;

                // Controls are built when the player is assigned, not in a page lifecycle event,
                // so the dynamically created buttons can raise Click on a postback only if this
                // assignment happens again on that request.
                CreateControls();
            }
        }

        /// <summary>
        /// These three are created only in BuildRadioButtonList, so they stay null in the other
        /// branches of CreateControls; btSelect_Click can use them because its button exists only
        /// in that same branch.
        /// </summary>
        RadioButtonList radioButtonList;
        Label lbError;
        Panel plErrorMessage;

        private void BuildRadioButtonList(List<SelectableTrainingProduct> list)
        {
            var pl = new Panel();
            this.radioButtonList = new RadioButtonList()
            {
                RepeatDirection = RepeatDirection.Vertical
            };

            // Roots are items with no NextRowID, the last link of each chain and thus the main
            // product; each root becomes one choice.
            List<SelectableTrainingProduct> rootItemsList = list.Where(x => !x.NextRowID.HasValue).ToList();

            for (int i = 0; i < rootItemsList.Count; i++)
            {
                var rootItem = rootItemsList[i];
                // The value must yield the four underscore-separated numbers that
                // MultipleProductParams parses, since btSelect_Click passes it to that
                // constructor.
                string value = string.Format(MultipleProductPlayer.PARAMS_KEY_FORMAT, rootItem.TPID, rootItem.TPKindID, rootItem.LessonID, rootItem.LessonSubkindID);

                // Walks backwards, prepending the item whose NextRowID points at the current one.
                // Items A (RowID 1, NextRowID 2) and B (RowID 2, no NextRowID) give one choice
                // labelled with B's name and valued "A;B", main product last.
                SelectableTrainingProduct prevItem = list.FirstOrDefault(x => x.NextRowID == rootItem.RowID);
                while (prevItem != null)
                {
                    value = string.Format(MultipleProductPlayer.PARAMS_KEY_FORMAT, prevItem.TPID, prevItem.TPKindID, prevItem.LessonID, prevItem.LessonSubkindID) + ";" + value;

                    prevItem = list.FirstOrDefault(x => x.NextRowID == prevItem.RowID);
                }
                this.radioButtonList.Items.Add(new ListItem()
                {
                    Value = value,
                    Text = rootItem.Name
                });
            }
            // Preselects the first option so that a click on the button submits a value whenever
            // the list has items.
            if (this.radioButtonList.Items.Count > 0)
            {
                this.radioButtonList.SelectedIndex = 0;
            }

            pl.Controls.Add(new LiteralControl("<h2>Выберите тип занятия:</h2>"));
            pl.Controls.Add(this.radioButtonList);
            this.Controls.Add(pl);

            pl.Controls.Add(new LiteralControl("<hr/>"));
            // Stays hidden until btSelect_Click finds that access is missing.
            this.plErrorMessage = new Panel()
            {
                CssClass = "errorMessagePanel ui-state-error ui-corner-all",
                ID = "plErrorMessage",
                Visible = false
            };
            this.lbError = new Label() { ID = "lbError" };
            this.plErrorMessage.Controls.Add(this.lbError);
            pl.Controls.Add(this.plErrorMessage);

            var btn = new Button()
            {
                CssClass = "btn saveButton",
                ID = "btSelect",
                Text = "Выбрать"
            };
            btn.Click += (this.btSelect_Click);
            pl.Controls.Add(btn);
        }

        protected virtual void CreateControls()
        {
            var mprPlayer = this.player as MultipleProductPlayer;

            var childSessions = mprPlayer.GetChildStudySessions();
            var selectedProduct = mprPlayer.GetSelectedFromMultiple_Params();

            if (childSessions.Length == 0)
            {
                // при прохождении привилегированного модуля в нем отображается выбор продукта и переадресация 
                // на продукт с предусловиями если какой-то из них еще не пройден. переход выполняется на 
                // продукт с ПЕРВЫМ непройденным вначале списка предусловий.
                if (!string.IsNullOrEmpty(selectedProduct))
                {
                    // A product was chosen but no child session exists yet, as happens right after
                    // btSelect_Click reloads the parent session.
                    var selectedParams = new MultipleProductParams(selectedProduct);
                    if (selectedParams.PrerequisiteProducts.Length > 0)
                    {
                        // для первого (в последовательности) предусловия - переход на него без дальнейшей проверки статуса
                        // для уже пройденных предусловий - перепрыгивание через них (нету цикла)
                        selectedParams = selectedParams.PrerequisiteProducts[0];
                    }

                    // StudyContractID is a string and must parse as an integer; the personal
                    // lesson id is resolved for the chosen lesson, product and contract.
                    this.Page.Response.Redirect(string.Format("LearningProduct.aspx?PersonalLessonID={0}&TPID={1}&psessionID={2}",
                        mprPlayer.GetPersonalLessonID(selectedParams.LessonID, selectedParams.TPID, int.Parse(this.player.StudySession.StudyContractID)),
                        selectedParams.TPID,
                        this.player.StudySession.StudySessionID));
                    return;
                }

                var products = mprPlayer.GetMultipleTrainingProductList();
                BuildRadioButtonList(products);
            }
            else
            {
                // Only the first in-progress child is offered for continuing; completed children
                // do not affect this branch.
                var continueChildSession = childSessions.FirstOrDefault(x => x.StudySessionStatus == EStudySessionStatus.InProgress);

                if (continueChildSession != null)
                {
                    CreateContinueResetButtons(continueChildSession, this.player.StudySession);
                }
                else
                {
                    if (!string.IsNullOrEmpty(selectedProduct))
                    {
                        var selectedParams = new MultipleProductParams(selectedProduct);

                        // формирование списка вложенных и основного продукта, в естественной последовательности.
                        var lst = new List<MultipleProductParams>(selectedParams.PrerequisiteProducts);
                        lst.Add(selectedParams);

                        // нахождение первого непройденного продукта
                        MultipleProductParams notCompletedProduct = null;
                        foreach (var product in lst)
                        {
                            // A product counts as taken when any child session has the same
                            // LessonID and TPID, whatever its status. For "A;B;C" with a child
                            // session only for A, the redirect goes to B.
                            if (!(childSessions.Any(x => x.LessonID == product.LessonID && x.TPID == product.TPID)))
                            {
                                notCompletedProduct = product;
                                break;
                            }
                        }

                        // если нашелся непройденный - переход.
                        if (notCompletedProduct != null)
                        {
                            this.Page.Response.Redirect(string.Format("LearningProduct.aspx?PersonalLessonID={0}&TPID={1}&psessionID={2}",
                            mprPlayer.GetPersonalLessonID(notCompletedProduct.LessonID, notCompletedProduct.TPID, int.Parse(this.player.StudySession.StudyContractID)),
                            notCompletedProduct.TPID,
                            this.player.StudySession.StudySessionID));

                        }
                    }

                    // Response.Redirect(string) ends the response, so this runs only when every
                    // product in the chain has a child session or nothing is selected.
                    // childSessions is non-empty here, so Last returns the session with the latest
                    // EndTime.
                    this.Page.Response.Redirect("LearningResult.aspx?sessionid=" + childSessions.OrderBy(x => x.EndTime).Last().StudySessionID.ToString());
                }

            }
        }

        private void CreateContinueResetButtons(IStudySession childSession, IStudySession parentSession)
        {
            var container = new Panel();

            container.Controls.Add(new LiteralControl("<h2>Выбранный ранее тип занятия:</h2>"));
            // Shows the lesson subkind name of the in-progress child, looked up in the
            // "dbProgressRegister" dataset held by the controller.
            container.Controls.Add(new LiteralControl((this.player.Controller.DataSets["dbProgressRegister"] as Campus.Learning.Common.Data.NorlavexProgressRegister).edu_LessonSubkind.FindByLessonSubkindID(childSession.LessonSubKindID).FName));

            container.Controls.Add(new LiteralControl("<br/>"));
            container.Controls.Add(new LiteralControl("<br/>"));
            var btContinueChildSession = new ASPxButton()
            {
                CssClass = "btn continueChildSessionButton",
                ID = "btContinueChildSession",
                Width = 200
            };
            // The target URL is carried in the button's attributes and read back from the sender
            // by btContinueChildSession_Click.
            btContinueChildSession.Attributes["url"] = string.Format("LearningProduct.aspx?sessionID={0}", childSession.StudySessionID);
            btContinueChildSession.Text = "Продолжить";
            btContinueChildSession.Click += (this.btContinueChildSession_Click);

            container.Controls.Add(btContinueChildSession);

            container.Controls.Add(new LiteralControl("<br/>"));
            container.Controls.Add(new LiteralControl("<br/>"));

            var btDeleteChildSession = new ASPxButton()
            {
                CssClass = "btnInline",
                ID = "btDeleteChildSession",
                ClientInstanceName = "btDeleteChildSession",
                EnableClientSideAPI = true,
                CausesValidation = false,
                UseSubmitBehavior = false,
                Width = 200
            };
            // The client handler cancels the postback unless the page-level
            // deleteChildSessionConfirmed flag is true, and it always calls
            // ClickDeleteChildSession. The server Click therefore runs only once that flag is set
            // in the browser.
            btDeleteChildSession.ClientSideEvents.Click = " function(s,e) { if (!deleteChildSessionConfirmed) e.processOnServer = false; ClickDeleteChildSession(s,e); } ";
            btDeleteChildSession.Text = "Вернуться к выбору типа";
            btDeleteChildSession.Click += (this.btDeleteChildSession_Click);

            // The GlobalSettings item MaxDeleteChildSessionCount must be an integer string; it is
            // the total number of type changes allowed.
            int currentAttemptCount = int.Parse(Controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "MaxDeleteChildSessionCount"));

            int actualAttemptCount = (this.player as MultipleProductPlayer).GetAttemptCount();
            // Remaining changes: a limit of 3 with 1 used leaves 2. At 0 or below, the button is
            // disabled on both server and client.
            int actualLimit = currentAttemptCount - actualAttemptCount;

            string haveActualLimit = String.Format("Изменить тип можно еще {0} раз.", actualLimit);

            if (actualLimit <= 0)
            {
                haveActualLimit = "Вы исчерпали лимит смены типов занятий.";
                btDeleteChildSession.Enabled = false;
                btDeleteChildSession.ClientEnabled = false;
            }

            var deleteChildSessionButtonActualCount = new LiteralControl("<div class='deleteChildSessionText'>" + haveActualLimit + "</div>");

            container.Controls.Add(btDeleteChildSession);
            container.Controls.Add(deleteChildSessionButtonActualCount);
            this.Controls.Add(container);
        }
        private void btDeleteChildSession_Click(object sender, EventArgs e)
        {
            // Deleting the child and clearing the selection before the redirect sends the reloaded
            // parent session into the branch of CreateControls with no child and no selection,
            // which shows the choice list. A selection left in place would redirect straight back
            // to the old product.
            this.Controller.Services.GetService<IStudySessionLoader>().DeleteChildSession(this.player.StudySession.StudySessionID);
            (this.player as MultipleProductPlayer).SetSelectedProduct(string.Empty);

            (this.player as MultipleProductPlayer).IncreaseAttemptCount();

            this.Page.Response.Redirect(
                    string.Format(
                        "LearningProduct.aspx?sessionID={0}",
                        this.player.StudySession.StudySessionID
                    )
                );
        }

        private void btContinueChildSession_Click(object sender, EventArgs e)
        {
            // Reads the URL stored in CreateContinueResetButtons; the sender must be that
            // ASPxButton.
            string url = (sender as ASPxButton).Attributes["url"];
            this.Page.Response.Redirect(url);
        }

        private void btSelect_Click(object sender, EventArgs e)
        {
            var mprPlayer = this.player as MultipleProductPlayer;
            var parentSession = mprPlayer.StudySession;
            string parentStudySessionID = parentSession.StudySessionID.ToString();
            // Acts only while no child session exists, so a repeated submission cannot replace a
            // choice that has already started.
            if (this.radioButtonList.SelectedItem != null && mprPlayer.GetChildStudySessions().Length == 0)
            {
                MultipleProductParams param = new MultipleProductParams(radioButtonList.SelectedItem.Value);
                // The value holds the whole chain, but access is checked only for the main
                // product, the last part.
                bool hasAccess = mprPlayer.CheckHasAccess(param.LessonID, param.TPID, int.Parse(this.player.StudySession.StudyContractID));
                if (!hasAccess)
                {
                    this.plErrorMessage.Visible = true;
                    this.lbError.Text = "Требуется доступ методиста";

                    return;
                }

                // Stores the full chain string. The redirect to the parent session then lets
                // CreateControls send the learner to the first prerequisite, or to the main
                // product when there is none.
                mprPlayer.SetSelectedProduct(this.radioButtonList.SelectedItem.Value);

                this.Page.Response.Redirect(
                    string.Format(
                        "LearningProduct.aspx?sessionID={0}",
                        parentStudySessionID
                    )
                );
            }
        }
    }
}
