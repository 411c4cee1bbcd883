/*
 * Renders a matching question as two lists whose items carry an MD5-based hash of answer ID and
 * list prefix instead of the raw ID. The client script writes the user's order into a hidden text
 * box. On postback its TextChanged handler decodes the hashes back to Guids through a per-instance
 * cache, hands them to the controller, reloads the node data and redraws the lists. When the data
 * says the right answer is already checked, the correct pairing is drawn locked and no hidden
 * field is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Security.Cryptography;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.UniversalPlayer.Nodes.QuestionMatchList
{
    public class ccMatchListQuestion : ccBaseQuestion
    {
        #region Fields

        /// <summary>
        /// Кэш с сопоставлениями id и хэшей
        /// </summary>
        private Dictionary<string, KeyValuePair<Guid,byte>> _idCache = new Dictionary<string, KeyValuePair<Guid,byte>>();


        /// <summary>
        /// Скрытое поле в котором храняться ответы пользователя
        /// </summary>
        private TextBox _hiddenField;

        /// <summary>
        /// Node data for the current request; it is replaced after each submitted answer so the
        /// redraw shows the stored state.
        /// </summary>
        protected Data.TMatchListQuestion _data;
        #endregion

        /// <summary>
        /// Container for both lists; it is cleared and refilled on each redraw, which keeps the
        /// question text above it.
        /// </summary>
        private Panel plAnswers;

        #region Ctor
        public ccMatchListQuestion(IMenuItem node, Bussines.TUniversalDataProvider dataProvider)
            : base(node, dataProvider)
        {
        }
        #endregion

        /// <summary>
        /// Вызывается при открытии узла
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // Starts from an empty child collection so the question text, lists and hidden field
            // are built afresh.
            Controls.Clear();
            base.OnInit(e);

            // Anything that is not a match-list question, null included, stops initialisation with
            // a TracedException.
            Data.TMatchListQuestion data = nodeController.GetNodeData() as Data.TMatchListQuestion;
            if(data == null)
                throw new TracedException("Данные вопроса не получены.");
            _data = data;
            BuildQuestionText(data);

            plAnswers = new Panel() { CssClass = "AnswerDiv" };
            Controls.Add(plAnswers);

            // Once the right answer is shown, the correct pairing is drawn locked and no hidden
            // field exists, so no further answer can be posted.
            if (data.RightAnswerChecked)
            {
                ShowWriteAnswer();
                return;
            }

            BuildAnswers(data.Answers);
            ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), Guid.NewGuid().ToString(), "DrawMatchList(true);", true);

            // Created on every init with a fixed ID, so the value posted by the client script
            // loads into it and raises TextChanged.
            _hiddenField = new TextBox()
            {
                ID = "UserAnswer",
                CssClass = "hidden matchHidden"
            };

            _hiddenField.TextChanged += _hiddenField_ValueChanged;

            Controls.Add(_hiddenField);
        }

        private void BuildAnswers(Data.TMatchListAnswerPair[] answers)
        {
            // Both lists hold the same pairs in data order. The left list uses prefix-1 hashes of
            // AnswerID1 and the right list prefix-2 hashes of AnswerID2; the texts are written as
            // raw markup.
            plAnswers.Controls.Add(new LiteralControl("<ul class = 'match Answer1' id='matchList1'>"));
            Array.ForEach(answers, a => plAnswers.Controls.Add(new LiteralControl("<li class = 'ui-state-default' data-id='" + GetHashFromID(1, a.AnswerID1) + "'>" + a.AnswerText1 + "</li>")));
            plAnswers.Controls.Add(new LiteralControl("</ul>"));
            plAnswers.Controls.Add(new LiteralControl("<ul class = 'match Answer2' id='matchList2'>"));
            Array.ForEach(answers, a => plAnswers.Controls.Add(new LiteralControl("<li class = 'ui-state-default' data-id='" + GetHashFromID(2, a.AnswerID2) + "'>" + a.AnswerText2 + "</li>")));
            plAnswers.Controls.Add(new LiteralControl("</ul>"));

            // A disabled question is drawn locked.
            if (!_data.IsEnabled)
                ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), Guid.NewGuid().ToString(), "DrawMatchList(false);", true);
        }

        protected string GetHashFromID(byte Prefix, Guid AnswerID)
        {
            // Hashes the ASCII text of the Guid, a hyphen and the prefix, so an ID with prefix 2
            // hashes its text followed by -2. The 16-byte MD5 gives a 24-character base64 string
            // whose alphabet has neither | nor _, the separators UserAnswer splits on. The same ID
            // gets different hashes in the two lists.
            var answerHash = Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(AnswerID + "-" + Prefix)).ToArray());
            // Records the first mapping from hash back to ID and prefix so posted hashes can be
            // decoded; repeated calls keep the existing entry.
            if (!_idCache.ContainsKey(answerHash))
                _idCache.Add(answerHash, new KeyValuePair<Guid, byte>(AnswerID, Prefix));

            return answerHash;
        }

        /// <summary>
        /// Вызывается при передачи от клиента ответов пользователя по AJAX
        /// </summary>
        protected virtual void _hiddenField_ValueChanged(object sender, EventArgs e)
        {
            // Empty text and a lone comma count as no answer and are ignored.
            if (_hiddenField.Text == "" || _hiddenField.Text == ",")
                return;
            
            if (_data.RightAnswerChecked)
                return;


            // The controller receives decoded Guids, then the node data is fetched again so the
            // redrawn lists follow the stored answer.
            nodeController.SetUserAnswer(UserAnswer);

            _data = (Data.TMatchListQuestion)nodeController.GetNodeData();

            plAnswers.Controls.Clear();
            BuildAnswers(_data.Answers);
        }

        public override void ShowWriteAnswer()
        {
            plAnswers.Controls.Clear();
            // Builds a display-only pairing in which each left item keeps its place and is shown
            // beside the text of the right item whose AnswerID2 equals its AnswerID1. Both IDs are
            // set to AnswerID1, so a left item with ID x sits next to the right item with ID x,
            // whatever order the data has.
            BuildAnswers((from i in _data.Answers select new Data.TMatchListAnswerPair() { AnswerID1 = i.AnswerID1,
                                                                                           AnswerID2 = i.AnswerID1,
                                                                                           AnswerText1 = i.AnswerText1,
                                                                                           AnswerText2 = (from i2 in _data.Answers where i2.AnswerID2 == i.AnswerID1
                                                                                                          select i2).FirstOrDefault().AnswerText2}).ToArray());

            ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), Guid.NewGuid().ToString(), "DrawMatchList(false);", true);
        }


        public override object UserAnswer
        {
            get
            {
               
                // When nothing has been posted yet, the current data order is returned, with both
                // arrays in Answers order.
                if (string.IsNullOrEmpty(_hiddenField.Text))
                    return new Data.TMatchListUserAnswer() { Answer1 = (from i in _data.Answers
                                                                        select i.AnswerID1).ToArray(),
                                                             Answer2 = (from i in _data.Answers
                                                                        select i.AnswerID2).ToArray()};

                string AnwserString = _hiddenField.Text;
                // The expected format is the left hashes, a bar, then the right hashes, each
                // joined by underscores. For example, a_b|c_d gives Answer1 from a and b with
                // prefix 1 and Answer2 from c and d with prefix 2; any other number of bars
                // throws.
                string[] ids = AnwserString.Split('|');

                if (ids.Length != 2)
                    throw new ArgumentException("Неверный формат");

                string[] Ids_1 = (ids[0]).Split('_');
                string[] Ids_2 = (ids[1]).Split('_');

                return new Data.TMatchListUserAnswer()
                {
                    Answer1 = Ids_1.Select(a => GetAnswerIDByHash(a, 1)).ToArray(),
                    Answer2 = Ids_2.Select(a => GetAnswerIDByHash(a, 2)).ToArray()
                };
            }
        }


        private Guid GetAnswerIDByHash(string hash, int Prefix)
        {
            // A miss rebuilds the cache from the current answers, which covers hashes that were
            // not drawn by this instance.
            if (!_idCache.ContainsKey(hash))
            {
                foreach (var ans in _data.Answers)
                {
                    GetHashFromID(1, ans.AnswerID1);
                    GetHashFromID(2, ans.AnswerID2);
                }
            }

            if (!_idCache.ContainsKey(hash))
                throw new TracedException("AnswerID not Found.");

            var idPrefix = _idCache[hash];

            // A hash from one list submitted in the other list's position carries the wrong prefix
            // and is rejected.
            if (idPrefix.Value != Prefix)
                throw new TracedException("Неверный индекс.");

            return idPrefix.Key;
        }
    }
}
