using System;
using System.Collections.Generic;
using Campus.BaseEngine.Utils;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders.CombinedTasks
{
  public enum EActionType
  {
    Check,
    Message,
    AnswersContainer
  }
  public enum ETaskType
  {
    text,
    radio,
    check,
    group,
    order,
    finderrors,
    sound,
    combinelist  
  }

  internal interface ICombinedTask
  { 
    void Parse(Data.NorlavexCombinedTask.CombinedTaskRow taskRow, List<TTaskItemDesc> match);
    int GetTypeLetter();
  }
}
