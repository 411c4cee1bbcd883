using System;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// Supports information of TKindness, TVT_Content, TChoiceMode and NumberInList
    /// </summary>
    /// 
    public enum TNodeContentKind { Unknown=0, Task, AnswerThe, Comment, Question, Clarification}
    public enum TNodeContentVTType { Text, HTML, Picture, Video, Flash }

    /// <summary>
    /// Serialization covers every field, so any new field must also be of a serializable type.
    /// </summary>
    [Serializable]
    public class TNodeContent
    {
        ///<summary>
        /// Тип данных, которые храняться в VTContent
        ///</summary>
        public TNodeContentKind Kindness;

        ///<summary>
        ///Тип Контента
        /// supports: Text, HTML. Picture, Video, Flash
        ///</summary>
        public TNodeContentVTType VTType;

        ///<summary>
        /// Контент
        /// Empty string in case of error
        ///</summary>
        public string VTContent;

        ///<summary>
        /// Разрешенное число ответов к вопросу:
        /// 1 - SingleChoice
        /// supports N > 1, N<=5: MultiChoice with MAX N answers
        /// N = 0 MultiChoice without limit
        ///</summary>
        public int ChoiceMode;
    }
}
