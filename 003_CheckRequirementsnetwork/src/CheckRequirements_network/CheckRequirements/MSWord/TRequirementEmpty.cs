/*
 * Base class of the requirement checks that follow. Its Validate overloads never report an error
 * and only echo the template parameter, formatted as a range when it parses as a min/max
 * parameter. Derived checks count something in the document and pass the count to
 * CreateMinMaxRequirementResult. That method parses the same parameter, compares the count with
 * its bounds, and builds Russian messages through GetDescription and QuotedStr. GetAttributeValue
 * reads settings from the validator configuration section.
 */
using System;
using System.Collections;
using Campus.CheckRequirements.Common;
using Aspose.Words;

namespace Campus.CheckRequirements.MSWord
{
  public class TRequirementEmpty : IRequirement
  {
    /// <summary>
    /// Twips per centimetre (1440/2.54, rounded) and twips per point.
    /// </summary>
    protected const int SM_TO_TWIPS = 567;
    protected const int POINT_TO_TWIPS = 20;
    protected const int LINE_TO_POINT = 12;

    /// <summary>
    /// If ParameterValue does not parse as a min/max parameter and Parameter is 1, it is parsed as
    /// a font parameter. That parameter's value is an index into TFontParameter.Fonts, and the font
    /// name found there is reported. Otherwise the raw value is echoed.
    /// </summary>
    virtual public TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue)
    {
      TMinMaxParameter param;
      try
      {
        param = new TMinMaxParameter(ParameterValue);
        return new TRequirementResult(false, param.ToString());
      }
      catch
      {
        if(Parameter == 1)
        {
          TFontParameter font = new TFontParameter(ParameterValue);
          string fontName = TFontParameter.Fonts[int.Parse(font.Parameter)].ToString();
          return new TRequirementResult(false, fontName);
        }
        else
          return new TRequirementResult(false,  ParameterValue);
      }
    }

    /// <summary>
    /// Same echoing as the other overload, but without the font-name branch; Kind is not used.
    /// </summary>
    virtual public TRequirementResult Validate(IDocPart DocPart, int Kind, int Parameter, string ParameterValue)
    {
      try
      {
        var param = new TMinMaxParameter(ParameterValue);
        return new TRequirementResult(false, param.ToString());
      }
      catch
      {
        return new TRequirementResult(false, ParameterValue);
      }
    }

    /// <summary>
    /// The result is an error when the caller supplied any descriptions or the count lies outside
    /// [Min, Max]. The range message, if any, is appended after the caller's descriptions.
    /// </summary>
    protected TRequirementResult CreateMinMaxRequirementResult(int Count, string ParameterValue, string[] Description, string Text)
    {
      ArrayList list = new ArrayList(Description);
      TMinMaxParameter param = new TMinMaxParameter(ParameterValue);
      bool isError = Description.Length > 0 || Count < param.Parameter.Min || Count > param.Parameter.Max;

      try
      {
        string[] messages = GetDescription(Count, param, Text);
        if(messages != null) list.AddRange(messages);
      }
      catch(ArgumentNullException)
      {}

      return new TRequirementResult(isError, param.ToString(), list.ToArray(typeof(string)) as string[]);
    }

    /// <summary>
    /// The error flag is true only when the count lies outside [Min, Max]; within range, the
    /// descriptions are null.
    /// </summary>
    protected TRequirementResult CreateMinMaxRequirementResult(int Count, string ParameterValue,string Text)
    {
      TMinMaxParameter param = new TMinMaxParameter(ParameterValue);
      string [] errDescription = GetDescription(Count, param, Text);
      return new TRequirementResult(Count < param.Parameter.Min || Count > param.Parameter.Max, param.ToString(), errDescription);
    }

    /// <summary>
    /// Any exception during the lookup yields "0", so callers that parse the result get zero rather
    /// than an exception.
    /// </summary>
    protected string GetAttributeValue(string AttributeName)
    {
      try
      {
        return ValidatorAttributeSection.Instance.GetValue(AttributeName);
      }
      catch
      {
        return "0";
      }
    }
    

    /// <summary>
    /// Min is tested before Max. Example: with Min 2, Max 5 and Count 7, the second message is
    /// returned, quoting “7” and “5”. A count within range returns null.
    /// </summary>
    private string[] GetDescription(int Count, TMinMaxParameter MinMaxParameter, string Text)
    {
      if(Count < MinMaxParameter.Parameter.Min)
      {
        string[] commentBmcLess = new string[1];
        commentBmcLess[0] = "Нарушено ограничение шаблона на количество " + Text  + ". Значение в документе " + QuotedStr(Count.ToString()) + " меньше минимально допустимого шаблоном значения " + QuotedStr(MinMaxParameter.Parameter.Min.ToString()) + ".";
        return commentBmcLess;
      }

      if(Count > MinMaxParameter.Parameter.Max)
      {
        string[] commentBmcBigger = new string[1];
        commentBmcBigger[0] = "Нарушено ограничение шаблона на количество " + Text  + ". Значение в документе " + QuotedStr(Count.ToString()) + " больше максимально допустимого шаблоном значения " + QuotedStr(MinMaxParameter.Parameter.Max.ToString()) + ".";
        return commentBmcBigger;
      }

      return null;
     }
     /// <summary>
     /// Trims the value and wraps it in typographic double quotes.
     /// </summary>
     protected static string QuotedStr(string val) { return "“" + val.Trim() + "”"; }
  }
}
