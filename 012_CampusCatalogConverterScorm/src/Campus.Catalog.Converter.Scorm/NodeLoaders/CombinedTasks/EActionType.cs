using System;
using System.Collections.Generic;
using Campus.BaseEngine.Utils;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders.CombinedTasks
{
  public enum CombinedActionType
  {
    Javascript,
    Message,
    AnswersContainer
  }
  /// <summary>
  /// The underlying ints follow member order (TextTask = 0 through CombineListTask = 7), so
  /// inserting or reordering shifts every value after it.
  /// </summary>
  public enum SpecificTypeLetters
  {
    TextTask,
    RadioTask,
    CheckTask,
    ClassifyTask,
    OrderTask,
    FindWordsTask,
    SoundTask,
    CombineListTask  
  }

  /// <summary>
  /// Элемент составного задания: его HTML, свойства (action, message, answerscontainer, колонки задания и ответа)
  /// и текст, которым он заменяется в задании после разбора
  /// </summary>
  public class TTaskItemDesc
  {
    public string htmlText;
    public Dictionary<string, string> values = new Dictionary<string, string>();
    public string Replacement;
  }

  internal interface ICombinedTask
  { 
    /// <summary>
    /// Fills the task from taskRow using the items already cut from its HTML.
    /// </summary>
    void Parse(Data.NorlavexCombinedTask.CombinedTaskRow taskRow, List<TTaskItemDesc> match);
    int GetTypeLetter();
  }
}
