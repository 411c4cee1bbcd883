/*
 * Contract for per-node checks that throw on invalid content.
 */
using System;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Catalog.Converter.Scorm.Validators
{
  public interface IQuestionValidator
  {
    void Validate(NorlavexScormData.NodeRow node);
  }
}
