/*
 * Maps a menu item's node type to the object that runs it and to the web control that shows it.
 * GetNodeController and GetNodeControl each switch on MenuNodeType and return a newly built
 * instance on every call. Controllers get the shared data provider, both data sets, the caller's
 * HTML processor and the player, while controls get only the menu item and the data provider. The
 * constructor rejects null for every dependency, so the factories pass them on without further
 * checks.
 */
namespace Campus.Learning.UniversalPlayer
{
    using Bussines;
    using Data;
    using Nodes.DummyQuestion;
    using Nodes.GlossarQuestion;
    using Nodes.LS;
    using Nodes.QuestionBlank;
    using Nodes.QuestionMatchList;
    using Nodes.TKK;
    using System;
    using System.Collections.Generic;

    public class TNodeBuilder : INodeBuilder
    {
        /// <summary>
        /// Shared by every controller and control built here, so they all load and save through one
        /// set of cached adapters.
        /// </summary>
        private TUniversalDataProvider dataProvider;
        private NorlavexUniversal dsUniversal;
        /// <summary>
        /// Passed only to controllers; controls do not receive it.
        /// </summary>
        private Campus.Catalog.Converter.Scorm.Data.NorlavexScormData dsScormData;
        /// <summary>
        /// GetNodeController locks on this dictionary, so concurrent calls on one builder build
        /// controllers one at a time.
        /// </summary>
        private Dictionary<IMenuItem, INodeController> controllersCashe = new Dictionary<IMenuItem, INodeController>();
        /// <summary>
        /// GetNodeControl locks on this dictionary in the same way, independently of the controller
        /// lock.
        /// </summary>
        private Dictionary<IMenuItem, INodeControl> controlsCashe = new Dictionary<IMenuItem, INodeControl>();
        /// <summary>
        /// Handed to each controller, which gives it access to the player's menu, storage and
        /// events.
        /// </summary>
        private readonly IUniversalPlayer _player;

        public TNodeBuilder(TUniversalDataProvider dataProvider, NorlavexUniversal dsUniversal, Campus.Catalog.Converter.Scorm.Data.NorlavexScormData dsScormData, IUniversalPlayer player)
        {
            if (dataProvider == null)
            {
                throw new ArgumentNullException("dataProvider");
            }
            if (dsUniversal == null)
            {
                throw new ArgumentNullException("dsUniversal");
            }
            if (dsScormData == null)
            {
                throw new ArgumentNullException("dsScormData");
            }
            if (player == null)
            {
                throw new ArgumentNullException("player");
            }
            this.dataProvider = dataProvider;
            this.dsUniversal = dsUniversal;
            this.dsScormData = dsScormData;
            this._player = player;
        }

        /// <summary>
        /// Builds a new controller on every call, even for the same node, so state held in one
        /// controller does not carry over to the next call; htmlProcessor is passed through
        /// unchecked.
        /// </summary>
        public INodeController GetNodeController(IMenuItem node, HTMLProcessor htmlProcessor)
        {
            lock (this.controllersCashe)
            {
                INodeController controller = null;
                // Every case passes the same six arguments in the same order; a new node type
                // needs a case here and another in GetNodeControl, or the call throws.
                switch (node.MenuNodeType)
                {
                    case EMenuNodeType.QuestionOpen:
                        controller = new TOpenQuestionController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;

                    // GollandTest and QuestionOneMany share TOneManyController; the node passed in
                    // still carries its own type.
                    case EMenuNodeType.GollandTest:
                        controller = new TOneManyController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;

                    case EMenuNodeType.QuestionOneMany:
                        controller = new TOneManyController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;

                    case EMenuNodeType.QuestionManyMany:
                        controller = new TManyManyController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;

                    case EMenuNodeType.QuestionMatchLists:
                        controller = new TMatchListController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;

                    case EMenuNodeType.QuestionOrder:
                        controller = new TOrderController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;

                    // TTreeTestChecker recognises this controller type and leaves group nodes out
                    // of scoring.
                    case EMenuNodeType.Group:
                        controller = new TGroupController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;

                    case EMenuNodeType.Slide:
                        controller = new TSlideController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;
                    case EMenuNodeType.GlossarTraining:
                        controller = new GlossarController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;
                    case EMenuNodeType.Blank:
                        controller = new TBlankController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;
                    case EMenuNodeType.TKK:
                        controller = new TtkkController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;
                    case EMenuNodeType.LS:
                        controller = new TLSController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;
                    case EMenuNodeType.Text:
                        controller = new TTextController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;
                    case EMenuNodeType.Task:
                        controller = new TTaskController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;
                    case EMenuNodeType.SpeechQuestion:
                        controller = new TSpeechQuestionController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;
                    case EMenuNodeType.FlashVideo:
                        controller = new TFlashVideoController(node, this.dataProvider, this.dsUniversal, this.dsScormData, htmlProcessor, this._player);
                        break;
                    // Each of the sixteen named node types has a case above, so only a value
                    // outside the enum, such as a cast integer, reaches this throw.
                    default:
                        throw new System.NotImplementedException("Тип " + node.MenuNodeType + " не реализован.");
                }

                return controller;
            }
        }

        /// <summary>
        /// Unlike GetNodeController, this method checks node for null before switching.
        /// </summary>
        public INodeControl GetNodeControl(IMenuItem node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            lock (this.controlsCashe)
            {
                INodeControl control = null;
                // These cases follow the controller mapping, and GollandTest again shares the
                // one-many control.
                switch (node.MenuNodeType)
                {
                    case EMenuNodeType.QuestionOpen:
                        control = new ccOpenQuestion(node, this.dataProvider);
                        break;
                    case EMenuNodeType.GollandTest:
                        control = new ccOneManyQuestion(node, this.dataProvider);
                        break;
                    case EMenuNodeType.QuestionOneMany:
                        control = new ccOneManyQuestion(node, this.dataProvider);
                        break;
                    case EMenuNodeType.QuestionManyMany:
                        control = new ccManyManyQuestion(node, this.dataProvider);
                        break;
                    case EMenuNodeType.QuestionOrder:
                        control = new ccOrderQuestion(node, this.dataProvider);
                        break;
                    case EMenuNodeType.QuestionMatchLists:
                        control = new ccMatchListQuestion(node, this.dataProvider);
                        break;
                    case EMenuNodeType.Slide:
                        control = new ccSlideQuestion(node, this.dataProvider);
                        break;
                    case EMenuNodeType.GlossarTraining:
                        control = new ccGlossarQuestion(node, this.dataProvider);
                        break;

                    case EMenuNodeType.Blank:
                        control = new ccBlankQuestion(node, this.dataProvider);
                        break;
                    case EMenuNodeType.TKK:
                        control = new ccTkkQuestion(node, this.dataProvider);
                        break;
                    case EMenuNodeType.LS:
                        control = new ccLSQuestion(node, this.dataProvider);
                        break;
                    case EMenuNodeType.Text:
                        control = new ccText(node, this.dataProvider);
                        break;
                    case EMenuNodeType.SpeechQuestion:
                        control = new ccSpeechQuestion(node, this.dataProvider);
                        break;
                    case EMenuNodeType.Task:
                        control = new ccTask(node, this.dataProvider);
                        break;
                    case EMenuNodeType.FlashVideo:
                        control = new ccFlashVideo(node, this.dataProvider);
                        break;
                    // Group has no case here, so asking for a group node's control throws
                    // NotImplementedException, even though its controller is built normally.
                    default:
                        throw new NotImplementedException("Тип " + node.MenuNodeType + " не реализован.");
                }

                return control;
            }
        }
    }
}
