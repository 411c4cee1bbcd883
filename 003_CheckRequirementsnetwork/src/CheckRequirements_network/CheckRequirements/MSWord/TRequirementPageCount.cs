/*
 * Reads the document's "Pages" property from the root part and checks it against the template's
 * min/max range through the shared base helper.
 */
using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
  public class TRequirementPageCount : TRequirementEmpty
  {
    public override TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue)
    {
      var countpage = int.Parse((DocPart.GetRoot() as TRootDocPart).DocumentProperties["Pages"].ToString());
      return CreateMinMaxRequirementResult(countpage, ParameterValue, "страниц в документе");
    }
  }
}
