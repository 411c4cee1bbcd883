using System;

namespace Campus.BaseEngine.DataAccess.Common {
  /// <summary>
  /// Класс для хранения информации о параметрах запросов
  /// </summary>
  public class TParamInfo {
    #region Constructors
    /// <summary>
    /// Инициализирует новый экземпляр класса TParamInfo.
    /// </summary>
    public TParamInfo(string paramName, object paramValue)
      : this(paramName, paramValue, (paramValue == null
        ? typeof(object) : paramValue.GetType()), 0) { }

    /// <summary>
    /// Инициализирует новый экземпляр класса TParamInfo по заданным входным параметрам.
    /// </summary>
    public TParamInfo(string paramName, object paramValue , Type paramType, int paramSize) {
      // With the two-argument constructor, the type comes from the value's runtime type, falling
      // back to object for a null value, and the size is 0.
      ParamName = paramName;
      ParamValue = paramValue;
      ParamType = paramType;
      ParamSize = paramSize;                
    }
    #endregion


    #region Public properies
    /// <summary>
    /// Наименование параметра.
    /// </summary>
    public string ParamName { get; set; }

    /// <summary>
    /// Значение параметра.
    /// </summary>
    public object ParamValue { get; set; }

    /// <summary>
    /// Тип параметра.
    /// </summary>
    public Type ParamType { get; set; }

    /// <summary>
    /// Размер параметра.
    /// </summary>
    public int ParamSize { get; set; }
    #endregion
  }
}
