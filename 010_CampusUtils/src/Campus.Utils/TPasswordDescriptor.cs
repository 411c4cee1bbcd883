namespace Campus.BaseEngine.Utils
{
  /// <summary>
  /// Описание учетных данных.
  /// </summary>
  public class TPasswordDescriptor
  {
    public TPasswordDescriptor(string Login, string Password)
    {
      this.Login = Login;
      this.Password = Password;
    }

    /// <summary>
    /// Логин.
    /// </summary>
    public string Login { get; set; }

    /// <summary>
    /// Пароль.
    /// </summary>
    public string Password { get; set; }
  }
}
