/*
 * Defines the menu item the player navigates: a tree node with parent, child and sibling links, a
 * node type that picks its controller and control, and answer state for each item such as the
 * answered flag, remaining attempts, result and whether to show the right answer. TTreeTestChecker
 * reads IsAnswered and writes NodeResult on each item it scores.
 */
using System;
using System.Web.UI;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// ProcessHTMLText in THTMLUrlParser has the same parameters, and there a width of 0 means a
    /// 1024-pixel render width.
    /// </summary>
    public delegate string HTMLProcessor(string inData, int width=0, bool skipImageConvert=false);

    public enum EMenuNodeType
    {
        QuestionOneMany,
        QuestionManyMany,
        QuestionMatchLists,
        QuestionOpen,
        QuestionOrder,
        Group,
        Text,
        GollandTest,
        Slide,
        GlossarTraining,
        Blank,
        TKK,
        LS,
        SpeechQuestion,
        Task,
        FlashVideo
    }

    ///<summary>
    /// Пункт навигационного меню
    ///</summary>
    public interface IMenuItem
    {
        string Caption { get; set; }
        int OrderNumber { get; set; }
        Guid MenuNodeID { get; set; }
        bool IsActiveNode { get; set; }
        EMenuNodeType MenuNodeType { get; set; }
        Guid NodeID { get; set; }
        IMenuItem[] Children { get; }
        IMenuItem ParentItem { get; }
        IMenuItem NextSibling { get; }
        IMenuItem PrevSibling { get; }
        TNodeContent Content { get; set; }
        bool IsAnswered { get; set; }
        int AttemptsRemaining { get; set; }
        bool IsChecked { get; }
        bool IsEnabled { get; set; }
        Guid StudySessionID { get; set; }
        decimal NodeResult { get; set; }
        bool DoShowRightAnswer { get; set; }

        bool IsNodeResultNull();

        ///Проверка, что все (включая в подгруппах вопросы отвечены)
        bool IsAllChildAnswered();
    }
}
