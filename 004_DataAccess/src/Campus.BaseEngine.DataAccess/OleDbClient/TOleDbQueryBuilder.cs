/*
 * Turns the base builder's lists into OLE DB SQL text, one item per line: the entity name, fields,
 * values, condition fields and values, group-by and order-by fields. Conditions are equalities
 * joined by AND, and values are inserted verbatim as text. The select text carries comment markers
 * that TDbTableAdapter.Fill later replaces with its filter and sort and then strips.
 */
using System.Text;
using System.Data;
using Campus.BaseEngine.DataAccess.Exceptions;
using System.Data.OleDb;
using Campus.BaseEngine.DataAccess.Common;

namespace Campus.BaseEngine.DataAccess.OleDbClient {
  public class TOleDbQueryBuilder : TDbQueryBuilder {

    public TOleDbQueryBuilder(EQueryType QueryType)  {
      this.QueryType = QueryType;
    }

    /// <summary>
    /// A query type other than the four handled here yields null.
    /// </summary>
    public override string GenerateQuery() {
      if (QueryType == EQueryType.Select)
        return _GenerateSelectQuery();
      else
        if (QueryType == EQueryType.Update)
          return _GenerateUpdateQuery();
        else
          if (QueryType == EQueryType.Insert)
          return _GenerateInsertQuery();
        else
            if (QueryType == EQueryType.Delete)
                return _GenerateDeleteQuery();
            else
                return null;
    }

    private string _GenerateDeleteQuery()
    {
        StringBuilder _Result = new StringBuilder();
        // With no condition fields, no where clause is added, so the statement applies to every
        // row of the entity.
        _Result.AppendLine("delete from " + DBEntityName);
        if (ConditionFields.Count > 0)
        {
            _Result.AppendLine("where");
            for (int i = 0; i < ConditionFields.Count; i++)
                _Result.AppendLine("\t" + ConditionFields[i] + " = " + ConditionValues[i] + (i == ConditionFields.Count - 1 ? "" : " AND "));
        }
        return _Result.ToString();
    }

    private string _GenerateInsertQuery() {
      StringBuilder _Result = new StringBuilder();
      _Result.AppendLine("insert into " + DBEntityName + " (");
      // Fields and Values are listed separately here. The update query reads Values by each
      // field's index, so the two lists need the same count.
      for (int i = 0; i < Fields.Count; i++)
        _Result.AppendLine("\t" + Fields[i] + (i == Fields.Count - 1 ? "" : ","));
      _Result.AppendLine(")");
      _Result.AppendLine("Values(");
      for (int i = 0; i < Values.Count; i++)
        _Result.AppendLine("\t" + Values[i] + (i == Values.Count - 1 ? "" : ","));
      _Result.AppendLine(")");
      return _Result.ToString();
    }

    private string _GenerateUpdateQuery() {
      StringBuilder _Result = new StringBuilder();
      _Result.AppendLine("update " + DBEntityName + " Set ");
      for (int i = 0; i < Fields.Count; i++)
        _Result.AppendLine("\t" + Fields[i] + " = " + Values[i] + (i == Fields.Count - 1 ? "" : ","));
      if (ConditionFields.Count > 0) {
        _Result.AppendLine("where");
        for (int i = 0; i < ConditionFields.Count; i++)
          _Result.AppendLine("\t" + ConditionFields[i] + " = " + ConditionValues[i] + (i == ConditionFields.Count - 1 ? "" : " AND "));
      }
      return _Result.ToString();
    }

    private string _GenerateSelectQuery() {
      StringBuilder _Result = new StringBuilder();
      _Result.AppendLine("select");
      _Result.AppendLine("/*Fields*/");
      for (int i = 0; i < Fields.Count; i++)
        _Result.AppendLine("\t" + Fields[i] + (i == Fields.Count - 1 ? "" : ","));
      _Result.AppendLine("from " + DBEntityName);
      if (ConditionFields.Count > 0) {
        _Result.AppendLine("where");
        for (int i = 0; i < ConditionFields.Count; i++)
          _Result.AppendLine("\t" + ConditionFields[i] + " = " + ConditionValues[i] + (i == ConditionFields.Count - 1 ? "" : " AND "));
        _Result.AppendLine("/*where_exists*/");
      }
      else
        _Result.AppendLine("/*where*/");
      if (GroupByFields.Count > 0) {
        _Result.AppendLine("Group By ");
        for (int i = 0; i < GroupByFields.Count; i++)
          _Result.AppendLine("\t" + GroupByFields[i] + (i == GroupByFields.Count - 1 ? "" : ","));
        _Result.AppendLine("/*group_exists*/");
      }
      else
        _Result.AppendLine("/*group*/");
      if (OrderByFields.Count > 0) {
        _Result.AppendLine("Order By ");
        for (int i = 0; i < OrderByFields.Count; i++)
          _Result.AppendLine("\t" + OrderByFields[i] + (i == OrderByFields.Count - 1 ? "" : ","));
        _Result.AppendLine("/*order_exists*/");
      }
      else
        _Result.AppendLine("/*order*/");
      return _Result.ToString();
    }
  }
}
