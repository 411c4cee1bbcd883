using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Campus.Learning.UniversalPlayer.Data
{
    /// <summary>
    /// Состояние сессии универсального плеера: ручная часть типизированного DataSet
    /// </summary>
    public partial class NorlavexUniversal
    {
        public partial class MenuNodeDataTable
        {
            // дочерние пункты меню по MenuNodeID родителя (Guid.Empty - корневые)
            private readonly Dictionary<Guid, IMenuItem[]> _childrenCache = new Dictionary<Guid, IMenuItem[]>();
            private bool _cacheEventsAttached;

            /// <summary>
            /// Пункты меню верхнего уровня (без родителя) по порядку
            /// </summary>
            public IMenuItem[] RootMenuItems
            {
                get { return GetChildren(Guid.Empty); }
            }

            /// <summary>
            /// Сбрасывает запомненные списки дочерних пунктов меню
            /// </summary>
            public void ClearCache()
            {
                lock (_childrenCache)
                    _childrenCache.Clear();
            }

            internal IMenuItem[] GetChildren(Guid parentID)
            {
                lock (_childrenCache)
                {
                    if (!_cacheEventsAttached)
                    {
                        // любое изменение строк меняет дерево: запомненные списки сбрасываются
                        RowChanged += (s, e) => ClearCache();
                        RowDeleted += (s, e) => ClearCache();
                        TableCleared += (s, e) => ClearCache();
                        _cacheEventsAttached = true;
                    }
                    IMenuItem[] result;
                    if (!_childrenCache.TryGetValue(parentID, out result))
                    {
                        result = this
                            .Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached)
                            .Where(r => parentID == Guid.Empty ? r.IsParentIDNull() : (!r.IsParentIDNull() && r.ParentID == parentID))
                            .OrderBy(r => r.OrderNumber)
                            .Cast<IMenuItem>()
                            .ToArray();
                        _childrenCache[parentID] = result;
                    }
                    return result;
                }
            }
        }

        public partial class MenuNodeRow : IMenuItem
        {
            // тип узла в БД - строка, как ее пишет конвертер (NodeType.TypeName продукта) и плееры
            private static readonly Dictionary<string, EMenuNodeType> NodeTypes = new Dictionary<string, EMenuNodeType>(StringComparer.OrdinalIgnoreCase)
            {
                { "1", EMenuNodeType.QuestionOneMany },
                { "2", EMenuNodeType.QuestionManyMany },
                { "3", EMenuNodeType.QuestionMatchLists },
                { "4", EMenuNodeType.QuestionOpen },
                { "5", EMenuNodeType.QuestionOrder },
                { "6", EMenuNodeType.GollandTest },
                { "группа", EMenuNodeType.Group },
                { "слайд", EMenuNodeType.Slide },
                { "HTMLText", EMenuNodeType.Text },
                { "gt", EMenuNodeType.GlossarTraining },
                { "Логическая схема", EMenuNodeType.LS },
            };

            /// <summary>
            /// Тип узла по его имени (NodeType); для типов без имени конвертера имя - название члена перечисления
            /// </summary>
            public static EMenuNodeType ParseNodeType(string nodeType)
            {
                EMenuNodeType result;
                if (nodeType != null && NodeTypes.TryGetValue(nodeType.Trim(), out result))
                    return result;
                if (nodeType != null && Enum.TryParse(nodeType.Trim(), true, out result) && Enum.IsDefined(typeof(EMenuNodeType), result))
                    return result;
                throw new NotSupportedException("Тип узла '" + nodeType + "' не поддерживается универсальным плеером.");
            }

            /// <summary>
            /// Имя типа узла, которое пишется в NodeType
            /// </summary>
            public static string GetNodeTypeName(EMenuNodeType type)
            {
                foreach (var pair in NodeTypes)
                    if (pair.Value == type)
                        return pair.Key;
                return type.ToString();
            }

            public EMenuNodeType MenuNodeType
            {
                get { return ParseNodeType(NodeType); }
                set { NodeType = GetNodeTypeName(value); }
            }

            private NorlavexUniversal.MenuNodeDataTable MenuTable
            {
                get { return (NorlavexUniversal.MenuNodeDataTable)Table; }
            }

            public IMenuItem[] Children
            {
                get { return MenuTable.GetChildren(MenuNodeID); }
            }

            public IMenuItem ParentItem
            {
                get { return IsParentIDNull() ? null : MenuTable.FindByMenuNodeID(ParentID); }
            }

            private IMenuItem[] Siblings
            {
                get { return IsParentIDNull() ? MenuTable.RootMenuItems : MenuTable.GetChildren(ParentID); }
            }

            public IMenuItem NextSibling
            {
                get
                {
                    var siblings = Siblings;
                    int index = Array.IndexOf(siblings, this);
                    return index >= 0 && index < siblings.Length - 1 ? siblings[index + 1] : null;
                }
            }

            public IMenuItem PrevSibling
            {
                get
                {
                    var siblings = Siblings;
                    int index = Array.IndexOf(siblings, this);
                    return index > 0 ? siblings[index - 1] : null;
                }
            }

            /// <summary>
            /// Содержимое узла для показа (не хранится в БД)
            /// </summary>
            public TNodeContent Content { get; set; }

            /// <summary>
            /// Ответ проверен: результат узла посчитан
            /// </summary>
            public bool IsChecked
            {
                get { return !IsNodeResultNull(); }
            }

            public bool IsAllChildAnswered()
            {
                var children = Children;
                if (children.Length == 0)
                    return IsAnswered;
                return children.All(c => c.IsAllChildAnswered());
            }
        }
    }
}
