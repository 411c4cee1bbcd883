/*
 * Renders choice questions as ASP.NET list controls and sends the user's picks to the node
 * controller. In OnInit the control takes TManyManyQuestion data from nodeController, then builds
 * the question text and an answer list. ccOneManyQuestion uses a radio list and reports only the
 * selected item; ccManyManyQuestion swaps in a check box list through CreateListControl and
 * reports every item. A SelectedIndexChanged event passes UserAnswer to the controller's
 * SetUserAnswer.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.Nodes;
using Campus.Learning.UniversalPlayer.Services;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.UniversalPlayer
{
    [ToolboxData("< {0}:ccOneManyQuestion runat=server></{0}:ccOneManyQuestion>")]
    public class ccOneManyQuestion : ccBaseQuestion, INodeControl
    {

        #region Variables

        protected ListControl _list;
        private TManyManyQuestion _data;
        
        #endregion

        #region Constructors

        public ccOneManyQuestion(IMenuItem node, TUniversalDataProvider dataProvider)
            : base(node, dataProvider)
        {
        }

        #endregion

        #region Proteced methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            _data = nodeController.GetNodeData() as TManyManyQuestion;
            // Any controller whose GetNodeData does not yield a TManyManyQuestion stops page setup
            // here.
            if (_data == null) throw new TracedException("Данные вопроса не получены.");
            BuildQuestionText(_data);
            BuildAnswers(_data);
        }

        private void BuildAnswers(TManyManyQuestion data)
        {
            var plAnswers = new Panel() {CssClass = "Answers", ID = "plAnswers"};
            _list = CreateListControl();
            _list.ID = "Answers";
            _list.CssClass = "answersList";
            
            data.Answers.ToList().ForEach(a => {
                // Each item's value is the answer's GUID string, which UserAnswer parses back and
                // ShowWriteAnswer uses to find the item; Selected restores the saved choice.
                _list.Items.Add(new ListItem(a.AnswerText, a.AnswerID.ToString()) { Selected = a.IsUserAnswer, Enabled = _data.IsEnabled });
            });
            // This must run after the items are added, since ShowWriteAnswer looks them up by
            // value and then disables the list.
            if (data.RightAnswerChecked) ShowWriteAnswer();
            _list.SelectedIndexChanged += list_SelectedIndexChanged;
            plAnswers.Controls.Add(_list);
            Controls.Add(new LiteralControl("<h2>Ответы</h2>"));
            Controls.Add(plAnswers);
        }

        /// <summary>
        /// Factory hook: subclasses return another ListControl type while keeping the same building
        /// and event wiring.
        /// </summary>
        protected virtual ListControl CreateListControl()
        {
            return new RadioButtonList();
        }

        protected void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                SetUserAnswer();
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        protected virtual void SetUserAnswer()
        {
            nodeController.SetUserAnswer(UserAnswer);
        }

        #endregion

        #region Public methods

        public override object UserAnswer
        {
            get
            {
                // Nothing selected yields null; otherwise a single checked item is sent, and the
                // controller treats every other answer as unchecked.
                if (_list.SelectedItem == null) return null;
                return new TManyManyUserAnswer()
                {
                    Items = new TManyManyUserAnswerItem[] 
						{
							new TManyManyUserAnswerItem() 
							{ 
								AnswerID = new Guid(_list.SelectedItem.Value),
								IsChecked = true
							}
						}
                };
            }
        }

        public override void ShowWriteAnswer()
        {
            _data.Answers.Where(i => i.IsRight)
                .ToList()
                .ForEach(a => {
                    // Adds the writeAnswer class to each item whose answer is right; the lookup
                    // finds them because the list was filled from the same Answers.
                    _list.Items.FindByValue(a.AnswerID.ToString()).Attributes.Add("class", "writeAnswer");
                })
                ;
            _list.Enabled = false;
        }
        
        #endregion
    }
    [ToolboxData("< {0}:ccManyManyQuestion runat=server></{0}:ccManyManyQuestion>")]
    public class ccManyManyQuestion : ccOneManyQuestion
    {
        #region Constructors

        public ccManyManyQuestion(IMenuItem node, TUniversalDataProvider dataProvider)
            : base(node, dataProvider)
        {
        }

        #endregion

        #region Proteced methods

        protected override ListControl CreateListControl()
        {
            return new CheckBoxList();
        }

        protected override void SetUserAnswer()
        {
            nodeController.SetUserAnswer(UserAnswer);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Sends every item with its Selected state, so unchecking an answer clears it in storage
        /// too.
        /// </summary>
        public override object UserAnswer
        {
            get {
                return new TManyManyUserAnswer()
                {
                    Items = _list.Items.Cast<ListItem>().Select(n => new TManyManyUserAnswerItem() 
                        { 
                            AnswerID = new Guid(n.Value), 
                            IsChecked = n.Selected 
                        })
                    .ToArray()
                };
            }
        }

        #endregion
    }
}
