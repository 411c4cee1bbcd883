/*
 * Carries a list of exceptions under one message so a batch of errors can be thrown together;
 * ToString prints that message and then each listed error's message, one per line.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Campus.BaseEngine.Utils
{
    /// <summary>
    /// множественное исключение, когда хотим выбросить пачку ошибок
    /// </summary>
    public class MultyException : TracedException
    {
      private List<Exception> Errors;
      public MultyException (string Message, List<Exception> errors)
        : base(Message)
      {
        Errors = errors;
      }

      public override string ToString()
      {
        // With no list, the usual exception text is returned instead.
        if (Errors == null)
          return base.ToString();

        StringBuilder SB = new StringBuilder();
        SB.AppendLine(this.Message);
        foreach (Exception ex in Errors)
          SB.AppendLine(ex.Message);

        return SB.ToString();
      }
    }
}
