using Campus.BaseEngine.MetaData.DataAccess;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.Utils;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.DataAccess
{
	/// <summary>
	/// Сервис текущего пользователя (вариант для обычных приложений).
	/// </summary>
	public class TCurrentUserService : ICurrentUserService
	{
		/// <summary>
		/// Метаданные.
		/// </summary>
		private NorlavexMetaData dsMetaData;

		/// <summary>
		/// Конструктор сервиса текущего пользователя.
		/// </summary>
		/// <param name="dsMetaData">Метаданные.</param>
		public TCurrentUserService(NorlavexMetaData dsMetaData)
		{
			ParamMissedException.CheckParam(dsMetaData, "dsMetaData");

			this.dsMetaData = dsMetaData;
		}

		/// <summary>
		/// Логин текущего пользавателя.
		/// </summary>
		private string _Login;
		
		/// <summary>
		/// Устанавливает текущего пользователя.
		/// </summary>
		/// <param name="login">Логин пользователя.</param>
		public void SetCurrentUser(string login)
		{
			// Any string is accepted. Whether the login exists is checked only when GetCurrentUser
			// looks it up.
			_Login = login;
		}


        /// <summary>
        /// Возвращает текущего пользователя.
        /// </summary>
        /// <returns>Логин текущего пользователя.</returns>
		public string GetCurrentUserLogin()
		{
            return _Login;
		}

		/// <summary>
		/// Возвращает текущего пользователя.
		/// </summary>
		/// <returns>Текущий пользователь.</returns>
		public ac_UserRow GetCurrentUser()
		{
			// Looked up on every call, so it reflects the current ac_User rows. The result is null
			// when the login is not found.
			return dsMetaData.ac_User.FindByUserName(_Login);
		}
    }
}
