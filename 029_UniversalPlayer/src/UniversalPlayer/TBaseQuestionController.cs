/*
 * Base controller for question nodes that checks and holds the menu item, data provider, the two
 * datasets, the HTML processor and the player. It starts in Simple mode with ShowRightAnswer on.
 * The attempt counter lives on the menu item and is saved by updating the MenuNode table through
 * the data provider after each change. Subclasses supply preparation, node data, answer storage
 * and scoring, and a full score defaults to 1.
 */
using System;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Data;
using Campus.BaseEngine.Utils;
using System.Web;
using Campus.Learning.UniversalPlayer.Nodes.GlossarQuestion;

namespace Campus.Learning.UniversalPlayer
{
    public abstract class TBaseQuestionController : INodeController
    {
        protected readonly IMenuItem _menuItem;
        protected readonly Bussines.TUniversalDataProvider _dataProvider;
        protected readonly NorlavexUniversal _dsUniversal;
        protected readonly NorlavexScormData _dsScormData;

        protected readonly IUniversalPlayer _player;

        protected HTMLProcessor _htmlProcessor;

        /// <summary>
        /// Every dependency is required; a null one throws ArgumentNullException naming it before
        /// any field is set.
        /// </summary>
        public TBaseQuestionController(IMenuItem menuItem, Bussines.TUniversalDataProvider dataProvider, NorlavexUniversal dsUniversal, NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
        {
            if(menuItem == null)
                throw new ArgumentNullException("menuItem");
            if(dataProvider == null)
                throw new ArgumentNullException("dataProvider");
            if (dsUniversal == null)
                throw new ArgumentNullException("dsUniversal");
            if (dsScormData == null)
                throw new ArgumentNullException("dsScormData");
            if (htmlProcessor == null)
                throw new ArgumentNullException("htmlProcessor");
            if (player == null)
                throw new ArgumentNullException("player");

            _player = player;
            _menuItem = menuItem;
            _dataProvider = dataProvider;
            _dsUniversal = dsUniversal;
            _dsScormData = dsScormData;
            _htmlProcessor = htmlProcessor;

            // New controllers start in Simple mode with ShowRightAnswer on; both are plain
            // settable properties.
            QuestionMode = EQuestionMode.Simple;

            ShowRightAnswer = true;
        }

        public abstract void Prepare();

        public abstract object GetNodeData();

        public abstract void SetUserAnswer(object userAnswer);

        /// <summary>
        /// The default full score is 1; ccGlossarQuestion compares GetUserResult with this value to
        /// decide whether every pair is right.
        /// </summary>
        public virtual decimal GetMaxResult()
        {
            return 1;
        }

        public abstract decimal GetUserResult();

        public abstract decimal CheckQuestion(object userAnswer);


        public EQuestionMode QuestionMode
        {
            get;
            set;
        }

        /// <summary>
        /// Признак того, что правильный ответ показан на текущей попытке
        /// </summary>
        protected virtual bool GetIsRightAnswerChecked()
        {
            return _menuItem.DoShowRightAnswer;
        }

        public bool ShowRightAnswer
        {
            get;
            set;
        }

        /// <summary>
        /// A guard for subclasses that throws TracedException once no attempts remain.
        /// </summary>
        protected void CheckSetUserAnswerState()
        {
            if(_menuItem.AttemptsRemaining == 0)
                throw new TracedException("Попытки исчерпаны!");
        }

        public IMenuItem MenuItem
        {
            get
            {
                return _menuItem;
            }
        }


        /// <summary>
        /// Decrements and saves, so 1 remaining becomes 0 and MenuNode is written through the data
        /// provider; a further call throws before changing anything.
        /// </summary>
        public void DecAttempt()
        {
            if(_menuItem.AttemptsRemaining == 0)
                throw new Exception("Попытка уменьшения количества попыток, когда их уже нет.");
            _menuItem.AttemptsRemaining -= 1;
            _dataProvider.Update(_dsUniversal.MenuNode);
        }

        public void SetAttempt(int count)
        {
            // Accepts any count without a range check and saves it the same way.
            _menuItem.AttemptsRemaining = count;
            _dataProvider.Update(_dsUniversal.MenuNode);
        }

        public void Refresh()
        {
            _player.UpdateUI();
        }
    }
}
