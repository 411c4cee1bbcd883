using System;
using System.Collections.Generic;
using System.Data;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.Data;

namespace Campus.BaseEngine.MetaData.Common
{
    /// <summary>
    /// Компонент, преобразующий значения полей для функции автозаполнения
    /// </summary>
    public interface IAutoFillFieldProcessor
    {
        /// <summary>
        /// Выполняет преобразование полученных значений
        /// </summary>
        /// <param name="Row">Изменяемая запись
        /// Метод аботает только с измененными записями (DR.HasChanges == true)
        /// </param>
        /// <param name="values">Полученные значения. Ключ - имя колонки</param>
        /// <param name="attributeView">Параметры обработки</param>
        /// <returns>Результат работы</returns>
        Object Process(DataRow Row, Dictionary<string, Object> values, TAttributeView attributeView);

        /// <summary>
        /// Возвращает имена полей, которые должны быть родительскими для данного поля
        /// </summary>
        /// <param name="attributeView">Параметры обработки</param>
        List<string> GetParentFields(TAttributeView attributeView);
    }
}
