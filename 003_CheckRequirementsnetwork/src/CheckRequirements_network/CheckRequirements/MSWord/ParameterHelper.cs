/*
 * Builds a Russian phrase describing a min/max parameter's range, treating a negative bound as
 * absent and returning an empty string when both bounds are negative.
 */
using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
  public static class ParameterHelper
  {
    public static string RangeMessage(this TMinMaxParameter prm)
    {
       // Example: Min 3 and Max -1 skip the first two branches and produce "не менее чем 3".
       if (prm.Parameter.Min >= 0 && prm.Parameter.Max >= 0)
         return string.Format("от {0} до {1}", prm.Parameter.Min, prm.Parameter.Max);
       else if (prm.Parameter.Max >= 0)
         return string.Format("не более чем {0}", prm.Parameter.Max);
       else if (prm.Parameter.Min >= 0)
         return string.Format("не менее чем {0}", prm.Parameter.Min);
       else
        return "";
    }
  }
}
