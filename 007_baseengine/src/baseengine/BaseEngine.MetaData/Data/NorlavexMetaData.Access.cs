using System.Collections.Generic;
using System.Linq;
using Campus.BaseEngine.MetaData.DataAccess;

namespace Campus.BaseEngine.MetaData.Data
{
    /// <summary>
    /// Метаописание: пользователи, группы и права на команды (колонка Access - флаги EUserAccess).
    /// </summary>
    public partial class NorlavexMetaData
    {
        public partial class ac_UserDataTable
        {
            /// <summary>
            /// Возвращает пользователя по логину или null (сравнение с учетом CaseSensitive таблицы).
            /// </summary>
            public ac_UserRow FindByUserName(string UserName)
            {
                if (UserName == null)
                    return null;
                return this.FirstOrDefault(user => user.RowState != System.Data.DataRowState.Deleted
                    && string.Compare(user.UserName, UserName, !CaseSensitive, Locale) == 0);
            }
        }

        public partial class TCommandButtonRow
        {
            /// <summary>
            /// Проверяет право пользователя на просмотр команды: запрет чтения (DenyRead) важнее разрешения (Read);
            /// права самого пользователя важнее прав его групп (и групп, в которые они входят).
            /// Если прав не задано - Unknown.
            /// </summary>
            public EExtendedBool CheckUserAccess(ac_UserRow user)
            {
                if (user == null)
                    return EExtendedBool.Unknown;

                EExtendedBool result = CheckAccess(Getac_CommandButtonUserAccessRows()
                    .Where(access => access.UserID == user.UserID).Select(access => access.Access));
                if (result != EExtendedBool.Unknown)
                    return result;

                List<System.Guid> groups = new List<System.Guid>();
                foreach (ac_UserInGroupRow userInGroup in user.Getac_UserInGroupRows())
                    for (ac_GroupRow group = userInGroup.ac_GroupRow; group != null && !groups.Contains(group.GroupID); group = group.ac_GroupRowParent)
                        groups.Add(group.GroupID);

                return CheckAccess(Getac_CommandButtonGroupAccessRows()
                    .Where(access => groups.Contains(access.GroupID)).Select(access => access.Access));
            }

            private static EExtendedBool CheckAccess(IEnumerable<int> accessList)
            {
                EExtendedBool result = EExtendedBool.Unknown;
                foreach (EUserAccess access in accessList)
                {
                    if ((access & EUserAccess.DenyRead) != 0)
                        return EExtendedBool.False;
                    if ((access & EUserAccess.Read) != 0)
                        result = EExtendedBool.True;
                }
                return result;
            }
        }
    }
}
