/*
 * Numeric codes for the kinds of nodes a loader works with.
 */
using System;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
  public enum ENodeType
  {
    HTML = 1,
    Task = 2,
    AnswerGroup = 3,
    Anwer = 4,
    Transtated = 5,
    Action=6
  }
}
