/*
 * Performs no check; it returns the parameter value unchanged as the reference text, with the
 * error flag always false.
 */
using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
  public class TRequirementDocumentTPKind: TRequirementEmpty
  {
    public override TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue)
    {
      return new TRequirementResult(false, ParameterValue);
    }
  }
}
