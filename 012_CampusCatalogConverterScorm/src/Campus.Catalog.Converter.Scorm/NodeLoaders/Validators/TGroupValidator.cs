/*
 * A group node is valid when it has at least one child node. The base check is not called, so a
 * group needs no Question row.
 */
using System;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.BaseEngine.Utils;

namespace Campus.Catalog.Converter.Scorm.Validators
{
  public class TGroupValidator : TBaseQuestionValidator
  {
    public override void Validate(NorlavexScormData.NodeRow node)
    {
      if (node.GetNodeRows().Length == 0)
        throw new TracedException("Группа '{0}' не имеет подчиненных узлов.", node.Caption);
    }
  }
}
