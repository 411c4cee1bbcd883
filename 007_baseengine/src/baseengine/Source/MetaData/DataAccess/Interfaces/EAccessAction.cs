using System;

namespace Campus.BaseEngine.MetaData.DataAccess
{
    /// <summary>
    /// Numeric values differ from EDataItemAction (Edit is 1 here, 2 there), so casting between
    /// them changes meaning.
    /// </summary>
    public enum EEntityAction { View=0, Edit=1, Add=2, Delete=3 };

    public enum EDataItemAction { View = 0, InterfaceEdit = 1, Edit = 2, Delete = 3, AddNew = 4 };

    /// <summary>
    /// InterfaceEdit is 2 here but 1 in EDataItemAction.
    /// </summary>
    public enum EDataItemAttributeAction { View = 0, Edit = 1, InterfaceEdit = 2 };

    public enum ECommandAction { View = 0, Execute = 1 };
    
    /// <summary>
    /// Расширенный bool
    /// </summary>
    [FlagsAttribute]
    public enum EExtendedBool
    {
        /// <summary>
        /// Неопределено
        /// </summary>
        Unknown =3,
        /// <summary>
        /// Истина
        /// </summary>
        True =1,

        /// <summary>
        /// Ложь
        /// </summary>
        False =2


    }

    /// <summary>
    /// Вид корректировки
    /// </summary>
    public enum EUserAccess     
    {
        /// <summary>
        /// Чтение
        /// </summary>
        Read = 1,
        /// <summary>
        /// Изменение
        /// </summary>
        Chande =0x02,

        /// <summary>
        /// Запрет - Чтение
        /// </summary>
        DenyRead = 0x100,
        /// <summary>
        /// Запрет - Изменение
        /// </summary>
        DenyChande = 0x200
    }
}
