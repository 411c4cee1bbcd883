using System;
using System.Data;
using Campus.BaseEngine.MetaData.DataAccess;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;


namespace Campus.BaseEngine.MetaData.DataAccess
{
    /// <summary>
    /// Поставщик прав доступа к командам.
    /// </summary>
    public class TCommandButtonAccessProvider : TBaseEntityAccessProvider
    {
        #region  CustomActions
        /// <summary>
        /// Имя кастомного действия "Просмотр" над командой
        /// </summary>
        public const string ViewCommandButton = "ViewCommandButton";
        
        /// <summary>
        /// Поставщик сервисов
        /// </summary>
        public IServiceProvider serviceProvider { get; set; }
        
        /// <summary>
        /// Сервис текущего пользователя.
        /// </summary>
        public ICurrentUserService CurrentUserService
        {
            // Resolved on every read. serviceProvider is publicly settable, so the service can
            // change between calls, and a null provider throws here.
            get { return (ICurrentUserService)serviceProvider.GetService(typeof(ICurrentUserService)); }
        }
        #endregion


        /// <summary>
        /// Конструктор поставщика прав доступа к командам
        /// </summary>
        /// <param name="serviceProvider">Поставщик сервисов</param>
        public TCommandButtonAccessProvider(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            
        }

        /// <summary>
        /// Определяет, может ли пользователь выполнить кастомное действие над записью
        /// </summary>
        public override EExtendedBool DoAllowDataItemCustomAction(TEntityRow row, DataRow item, string name)
        {
            // Only ViewCommandButton is decided here. Any other name falls through to Unknown from
            // the base class.
            if ((name == ViewCommandButton)) {

                // For this action, item must be a TCommandButtonRow, or the cast throws.
                TCommandButtonRow dr = (TCommandButtonRow)item;
                // The user passed on is null when no login is set or the login has no ac_User row.
                return dr.CheckUserAccess(CurrentUserService.GetCurrentUser());
                
            }
            return base.DoAllowDataItemCustomAction(row, item, name);
        }        
    }
}
