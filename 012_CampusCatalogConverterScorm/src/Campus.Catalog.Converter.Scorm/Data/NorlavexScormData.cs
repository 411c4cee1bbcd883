using System;
using System.Data;

namespace Campus.Catalog.Converter.Scorm.Data
{
    /// <summary>
    /// Данные учебного продукта (dsStorage.xml): ручная часть типизированного DataSet
    /// </summary>
    public partial class NorlavexScormData
    {
        public partial class NodeTypeDataTable
        {
            /// <summary>
            /// Тип узла по имени (без учета регистра, как сравнивает DataSet), null - если такого нет
            /// </summary>
            public NodeTypeRow FindByNodeTypeName(string TypeName)
            {
                DataRow[] rows = Select(string.Format("TypeName='{0}'", (TypeName ?? "").Replace("'", "''")));
                return rows.Length > 0 ? (NodeTypeRow)rows[0] : null;
            }

            /// <summary>
            /// Тип узла по имени; если такого нет - добавляется новый с новым идентификатором
            /// </summary>
            public NodeTypeRow FindOrAddNew(string TypeName)
            {
                NodeTypeRow row = FindByNodeTypeName(TypeName);
                if (row == null)
                    row = AddNodeTypeRow(Guid.NewGuid().ToString(), TypeName);
                return row;
            }
        }

        public partial class NodeDataTable
        {
            /// <summary>
            /// Добавление узла без порядкового номера (OrderNumber остается пустым)
            /// </summary>
            public NodeRow AddNodeRow(string NodeID, NodeTypeRow NodeTypeRow, NodeRow ParentNode, int Weight, string Caption, int UsageCount, int DiscipThemeID)
            {
                NodeRow row = NewNodeRow();
                row.NodeID = NodeID;
                if (NodeTypeRow != null)
                    row.NodeTypeRow = NodeTypeRow;
                if (ParentNode != null)
                    row.NodeRowParent = ParentNode;
                row.Weight = Weight;
                row.Caption = Caption;
                row.UsageCount = UsageCount;
                row.DiscipThemeID = DiscipThemeID;
                AddNodeRow(row);
                return row;
            }
        }
    }
}
