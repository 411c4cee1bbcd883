using System;
using System.Collections.Generic;
using Campus.BaseEngine.Utils.Settings;

namespace Campus.BaseEngine.Utils
{
  /// <summary>
  /// Возвращает учетные данные описанные в классе описаний
  /// учетных данных TPasswordDescriptor.
  /// </summary>
  public class TPasswordManager : IPasswordManager
  {
    Dictionary<string, TPasswordDescriptor> Passwords =
      new Dictionary<string, TPasswordDescriptor>();

    private TPasswordDescriptor defaultDescriptor;

    /// <summary>
    /// Заполняет описание учетных данных.
    /// </summary>
    /// <param name="DescriptorCode">Тип учетных данных.</param>
    /// <param name="Login">Логин.</param>
    /// <param name="Password">Пароль.</param>
    public void SetDescriptor(string DescriptorCode, 
      string Login, string Password)
    {
      // The first descriptor ever set becomes the default. It is a separate object, so later
      // updates to that code do not change it.
      if (defaultDescriptor == null)
        defaultDescriptor = new TPasswordDescriptor(Login, Password);

      // Codes are lower-cased, so lookups ignore case. An existing entry is updated in place, so
      // callers holding it see the new values.
      if (!Passwords.ContainsKey(DescriptorCode.ToLower()))
        Passwords.Add(DescriptorCode.ToLower(),
          new TPasswordDescriptor(Login, Password));
      else
      {
        Passwords[DescriptorCode.ToLower()].Login = Login;
        Passwords[DescriptorCode.ToLower()].Password = Password;
      }
    }

    /// <summary>
    /// Возвращает учетные данные по заданному типу.
    /// </summary>
    /// <param name="DescriptorCode">Тип учетных данных.</param>
    /// <returns>Учетные данные или учетные данные по умолчанию.</returns>
    public virtual TPasswordDescriptor GetDescriptor(string DescriptorCode)
    {
      // Unknown codes get the default, which is null before any SetDescriptor call.
      if (!Passwords.ContainsKey(DescriptorCode.ToLower()))
        return defaultDescriptor;

      return Passwords[DescriptorCode.ToLower()];
    }
  }
}
