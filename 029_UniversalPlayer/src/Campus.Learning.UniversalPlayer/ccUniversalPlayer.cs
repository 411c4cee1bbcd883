/*
 * Base web control that renders a universal player. Assigning player subscribes to the player's
 * onUpdateUI and OnShowMessage events, prepares its data and builds the UI. The UI goes into
 * _mainPanel, with UpdatePanels for the question, navigation and menus. An update from the player
 * swaps in a fresh question control for the navigator's current item, replaces the navigation
 * control and refreshes the menus. OnPreRender emits client scripts that switch question modes,
 * and OnUnload detaches the handlers. Client scripts are registered only through _navigateUpdate.
 */
#region using

using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.UniversalPlayer.Controls;
using Campus.Learning.UniversalPlayer.Menu;
using Campus.Learning.Web.Controls.LearningProduct;
#endregion


namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// Main universal player
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:ccUniversalPlayer runat=server></{0}:ccUniversalPlayer>")]
    public class ccUniversalPlayer : ccBaseLearningPlayerControl
    {
        private Label lbError;
        private Panel QuestionPanel;
        /// <summary>
        /// for update question
        /// </summary>
        protected UpdatePanel QuestionUpdate;

        /// <summary>
        /// for update menu
        /// </summary>
        protected UpdatePanel MenuUpdate;
        
        private Panel MenuPanel;

        /// <summary>
        /// current menu for answers
        /// </summary>
        protected IMenu _menuControl;

        /// <summary>
        /// Control for the current question; replaced by AddQuestionControl on each UI update.
        /// </summary>
        protected INodeControl _nodeControl;

        /// <summary>
        /// for update bottom menu
        /// </summary>
        protected UpdatePanel BottomMenuUpdate;
        
        
        /// <summary>
        /// container for bottom menu
        /// </summary>
        protected Panel BottomMenuPanel;

        /// <summary>
        /// bottom menu
        /// </summary>
        protected IMenu _bottomMenuControl;

        /// <summary>
        /// main panel
        /// </summary>
        protected Panel _mainPanel;

        /// <summary>
        /// container for navigate control
        /// </summary>
        protected Panel _navigatePanel;
        
        /// <summary>
        /// for update navigate control
        /// </summary>
        protected UpdatePanel _navigateUpdate;

        /// <summary>
        /// Controller for the current question; CreateNodeController sets it before the control is
        /// created and paired with it.
        /// </summary>
        protected INodeController _nodeController;
        
        /// <summary>
        /// Previous question control, kept so OnPreRender can turn off its question mode.
        /// </summary>
        private INodeControl _oldControl;

        /// <summary>
        /// ctor
        /// </summary>
        public ccUniversalPlayer()
        {
            // View state is off for this control and its children.
            EnableViewState = false;
        }
        
        /// <summary>
        /// Ctor
        /// </summary>
        public ccUniversalPlayer(Common.TController Controller) : this()
        {
            this.Controller = Controller;
        }

        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);
            // Removes the handlers attached in the player setter, so the player stops calling into
            // this control after unload.
            Player.onUpdateUI -= onUpdateUI;
            Player.OnShowMessage -= Player_OnShowMessage;
        }

        /// <summary>
        /// current player
        /// </summary>
        public IUniversalPlayer Player
        {
            get { return (IUniversalPlayer)player; }
        }

        /// <summary>
        /// override base player for subscribe on message
        /// </summary>
        public override Common.ILearningProductPlayer player
        {
            get
            {
                return base.player;
            }
            set
            {
                base.player = value;
                // Removing before adding keeps each handler attached once, even if the same player
                // is assigned again.
                if (value is IUniversalPlayer)
                {
                    (value as IUniversalPlayer).onUpdateUI -= onUpdateUI;
                    (value as IUniversalPlayer).onUpdateUI += onUpdateUI;
                    (value as IUniversalPlayer).OnShowMessage -= Player_OnShowMessage;
                    (value as IUniversalPlayer).OnShowMessage += Player_OnShowMessage;
                }
                // PrepareData must run before CreateControls, which reads the navigator and menu
                // data.
                Player.PrepareData();
                CreateControls();
            }
        }

        private void Player_OnShowMessage(object sender, BaseEngine.Utils.EventArgs<string> e)
        {
            // Shows the player's message in the client-side showModal dialog.
            RunScriptHelper("showModal('" + e.Data + "');");
        }

        /// <summary>
        /// view refresh
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void onUpdateUI(object sender, EventArgs e)
        {
            // The old control is cleared and removed from the question panel, then a new one is
            // added for the navigator's current item.
            _oldControl = _nodeControl;
            (_oldControl as Control).Controls.Clear();
            QuestionUpdate.ContentTemplateContainer.Controls.Remove(_nodeControl as Control);
            AddQuestionControl();
            _navigateUpdate.ContentTemplateContainer.Controls.Clear();
            _navigateUpdate.ContentTemplateContainer.Controls.Add(CreateNavigateControl());
            // Menus are optional: a subclass may skip the bottom menu or the side menu, so both
            // are null-checked.
            if (_bottomMenuControl != null)
            {
                _bottomMenuControl.Refresh(GetMenuData());
            }
            if (_menuControl != null)
            {
                _menuControl.Refresh(GetMenuData());
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Turns off the previous mode only when the node type changed, e.g. A to B emits
            // SetQuestionMode('A', false) then SetQuestionMode('B', true).
            if (_oldControl != null && _oldControl.nodeController.MenuItem.MenuNodeType != _nodeControl.nodeController.MenuItem.MenuNodeType)
            {
                RunScriptHelper("SetQuestionMode('" + _oldControl.nodeController.MenuItem.MenuNodeType + "', false);");
            }
            if (_nodeControl != null)
            {
                RunScriptHelper("SetQuestionMode('" + _nodeControl.nodeController.MenuItem.MenuNodeType + "', true);");
            }
        }

        /// <summary>
        /// create control
        /// </summary>
        protected virtual void CreateControls()
        {
            // _mainPanel must exist first because every Build step adds into it.
            _mainPanel = new Panel { CssClass = "UniversalTest" };
            Controls.Add(_mainPanel);
            BuildHeaders();
            BuildQuestion();
            BuildNavigateControls();
            BuildBottomMenu();
            RunPostScripts();
        }

        /// <summary>
        /// Hook for subclasses, called after all controls are built so its scripts can register.
        /// </summary>
        protected virtual void RunPostScripts()
        {
        }

        /// <summary>
        /// for navigate
        /// </summary>
        protected virtual void BuildNavigateControls()
        {
            _navigatePanel = new Panel { CssClass = "navigatePanel" };
            _navigateUpdate = new UpdatePanel { ID = "navigateUpdate" };
            _navigateUpdate.ContentTemplateContainer.Controls.Add(CreateNavigateControl());
            _navigatePanel.Controls.Add(_navigateUpdate);
            _mainPanel.Controls.Add(_navigatePanel);
            // Registered here, as soon as _navigateUpdate exists.
            RunScriptHelper("onQuestionLoaded();");
        }

        protected void RunScriptHelper(string script)
        {
            // Scripts requested before BuildNavigateControls runs are silently dropped.
            if (_navigateUpdate != null)
            {
                // A new GUID key per call, with dashes stripped, means identical scripts are each
                // registered rather than merged.
                ScriptManager.RegisterStartupScript(_navigateUpdate, _navigateUpdate.GetType(), Guid.NewGuid().ToString().Replace("-", ""), script, true);
            }
        }

        protected virtual WebControl CreateNavigateControl()
        {
            return new ccNavigateControl(Player);
        }

        // менеджер скриптов с историей - отдельным методом: в System.Web.Extensions Mono нет EnableHistory, и JIT не
        // компилировал бы весь BuildHeaders, даже когда менеджер уже есть на странице
        private static ScriptManager HistoryScriptManager()
        {
            return new ScriptManager() { EnableHistory = true };
        }

        /// <summary>
        /// add headers
        /// </summary>
        protected virtual void BuildHeaders()
        {
            AddCSS("~/css/universal.css");
            AddCSS("~/css/jquery.countdown.css");
            AddScript("~/scripts/universal.js");
            AddScript("~/scripts/keymaster.min.js");
            AddScript("~/scripts/jquery.countdown.js");
            // Adds a script manager only when the page does not already have one.
            if (ScriptManager.GetCurrent(Page) == null)
            {
                Controls.Add(HistoryScriptManager());
            }
            // The timer appears only with time left; the remaining time goes into the
            // data-StartTime attribute.
            if (Player.GetRemainingTime() > 0)
            {
                _mainPanel.Controls.Add(new LiteralControl("<div ID= 'timerPanel'>Осталось времени<div ID= 'timer' data-StartTime='" +
                    Player.GetRemainingTime() + "'></div></div>"));
            }
            // Help and communicate links are added only when their paths are non-empty.
            string helpPath = Player.GetHelpPath();
            if (!string.IsNullOrEmpty(helpPath))
            {
                _mainPanel.Controls.Add(new LiteralControl("<a id='helpButton' class='button' title='" + Helpers.rsStrings.Help +
                                                           "' href='" + helpPath +
                                                           "'>?</a>"));
            }
            string cpath = Player.GetCommunicatePath();
            if (!string.IsNullOrEmpty(cpath))
            {
                _mainPanel.Controls.Add(new LiteralControl("<a id='communicateButton' target='_blank' class='button' title='" +
                                                           Helpers.rsStrings.Сommunicate +
                                                           "' href='" + cpath +
                                                           "'>" + Helpers.rsStrings.Сommunicate + "</a>"));
            }
        }

        protected virtual void BuildBottomMenu()
        {
            BottomMenuUpdate = new UpdatePanel { ID = "BottomMenuUpdate" };
            BottomMenuPanel = new Panel { CssClass = "BottomMenuPanel", ID = "BottomMenuPanel" };
            BottomMenuPanel.Controls.Add(BottomMenuUpdate);
            _bottomMenuControl = CreateBottomMenuControl();
            // The bottom menu panel is added even when no bottom menu control is created.
            if (_bottomMenuControl != null)
            {
                BottomMenuUpdate.ContentTemplateContainer.Controls.Add((Control)_bottomMenuControl);
            }
            _mainPanel.Controls.Add(BottomMenuPanel);
        }

        protected virtual IMenu CreateBottomMenuControl()
        {
            return new ccBottomMenu(GetMenuData(), Player) { ID = "BottomMenu" };
        }

        /// <summary>
        /// Virtual so subclasses can feed menu refreshes different data.
        /// </summary>
        protected virtual IMenuItem[] GetMenuData()
        {
            return Player.GetMenuData();
        }

        private void BuildMessages()
        {
            lbError = new Label { Text = "", CssClass = "ErrorMessage" };
            _mainPanel.Controls.Add(lbError);
        }

        /// <summary>
        /// add question panel
        /// </summary>
        protected void BuildQuestion()
        {
            // The CSS class comes from a virtual hook; ccEPTPlayer appends marginFromMenu.
            QuestionPanel = new Panel { CssClass = GetQuestionPanelCssClass(), ID = "QuestionPanel" };
            QuestionUpdate = new UpdatePanel { ID = "QuestionUpdate" };
            QuestionPanel.Controls.Add(QuestionUpdate);
            AddQuestionControl();
            _mainPanel.Controls.Add(QuestionPanel);

        }

        protected virtual string GetQuestionPanelCssClass()
        {
            return "QuestionPanel";
        }
       
        private void AddQuestionControl()
        {
            // QuestionUpdate must already exist; the controller is created first and then given to
            // the control.
            IMenuItem menuItem = Player.Navigator.GetCurrent();
            CreateNodeController(menuItem);
            _nodeControl = Player.GetNodeControl(menuItem);
            _nodeControl.nodeController = _nodeController;
            QuestionUpdate.ContentTemplateContainer.Controls.Add(_nodeControl as Control);
        }

        protected virtual void CreateNodeController(IMenuItem node)
        {
            // Prepare runs on every new controller before its control is built.
            _nodeController = Player.GetNodeController(node);
            _nodeController.Prepare();
        }

        /// <summary>
        /// Добавляет меню
        /// </summary>
        protected void BuildMenu()
        {
            // The base CreateControls does not call this; ccEPTPlayer does.
            MenuUpdate = new UpdatePanel();
            MenuPanel = new Panel { CssClass = "MenuPanel", ID = "MenuPanel" };
            MenuPanel.Controls.Add(MenuUpdate);
            _menuControl = GetMenuControl();
            MenuUpdate.ContentTemplateContainer.Controls.Add((Control)_menuControl);
            _mainPanel.Controls.Add(MenuPanel);
        }

        /// <summary>
        /// Default flat menu; ccEPTPlayer returns a tree menu instead.
        /// </summary>
        protected virtual IMenu GetMenuControl()
        {
            return new ccMenu(Player.GetMenuData(), Player);
        }
    }
}
