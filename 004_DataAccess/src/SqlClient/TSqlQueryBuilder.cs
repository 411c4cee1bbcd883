/*
 * Turns the field, value and condition lists of a query builder into SQL text for one of four
 * statement kinds chosen at construction. GenerateQuery dispatches on QueryType and returns null
 * for any other value. Each generator writes one item per line, bracketing plain field names, and
 * joins conditions with AND. The select generator also writes marker comments showing whether
 * WHERE, GROUP BY and ORDER BY parts exist.
 */
using System.Text;
using Campus.BaseEngine.DataAccess.Common;

namespace Campus.BaseEngine.DataAccess.SqlClient
{
	/// <summary>
	/// Класс, реализующий интерфейс построителя запросов IQueryBuilder. Предназначен для обработки Sql команд.
	/// </summary>
	public class TSqlQueryBuilder : TDbQueryBuilder
	{
		public TSqlQueryBuilder(EQueryType QueryType) { this.QueryType = QueryType; }

		/// <summary>
		/// Метод создания запросов. Исходные данные запретно модифицировать в следствии их покарта ссылается на 
		/// модель, от которой будет производится генерация необходимого запроса
		/// </summary>
		/// <returns>Запрос для выполнения</returns>
		public override string GenerateQuery()
		{
			switch (QueryType)
			{
				case EQueryType.Select:
					return _GenerateSelectQuery();
				case EQueryType.Update:
					return _GenerateUpdateQuery();
				case EQueryType.Insert:
					return _GenerateInsertQuery();
				case EQueryType.Delete:
					return _GenerateDeleteQuery();
				default:
					return null;
			}
		}

		private string _GenerateDeleteQuery()
		{
			var Query = new System.Text.StringBuilder();
			Query.AppendLine("delete from " + DBEntityName);

			if (ConditionFields.Count > 0)
			{
				Query.AppendLine("where");
				for (var i = 0; i < ConditionFields.Count; i++)
				{
					// AND is appended to every condition but the last; e.g. conditions Id and Code
					// give 'Id = @Id AND' and then 'Code = @Code'. ConditionValues needs an entry
					// for each condition field.
					Query.AppendLine("\t" + ConditionFields[i] + " = " + ConditionValues[i] + (i == ConditionFields.Count - 1 ? "" : " AND "));
				}
			}
			return Query.ToString();
		}
		private string _GenerateInsertQuery()
		{
			var Query = new System.Text.StringBuilder();
			
			Query.AppendLine("insert into " + DBEntityName + " (");
			for (var i = 0; i < Fields.Count; i++)
			{
				// Fields and Values are written as two separate lists, so their counts must match
				// for the statement to be valid; a field that contains '[' is kept as given.
				Query.AppendLine("\t" + (Fields[i].Contains("[") ? Fields[i] : "[" + Fields[i] + "]") + (i == Fields.Count - 1 ? "" : ","));
			}

			Query.AppendLine(")");
			Query.AppendLine("Values(");
			for (var i = 0; i < Values.Count; i++)
			{
				Query.AppendLine("\t" + Values[i] + (i == Values.Count - 1 ? "" : ","));
			}
			Query.AppendLine(")");

			return Query.ToString();
		}
		private string _GenerateUpdateQuery()
		{
			var Query = new System.Text.StringBuilder();

			Query.AppendLine("update " + DBEntityName + " Set ");
			var i = 0;
			for (; i < Fields.Count; i++)
			{
				// Values are read by the field's index, so each field needs a value at the same
				// position.
				Query.AppendLine("\t" + (Fields[i].Contains("[") ? Fields[i] : "[" + Fields[i] + "]") + " = " + Values[i] + (i == Fields.Count - 1 ? "" : ","));
			}

			if (ConditionFields.Count > 0)
			{
				Query.AppendLine("where");
				for (i = 0; i < ConditionFields.Count; i++)
				{
					Query.AppendLine("\t" + ConditionFields[i] + " = " + ConditionValues[i] + (i == ConditionFields.Count - 1 ? "" : " AND "));
				}
			}

			return Query.ToString();
		}
		private string _GenerateSelectQuery()
		{
			var Query = new StringBuilder();

			Query.AppendLine("select");
            
			Query.AppendLine("/*Fields*/");
			for (var i = 0; i < Fields.Count; i++)
			{
                Query.AppendLine("\t" + (Fields[i].Contains("[")?Fields[i]:"[" + Fields[i] + "]") + (i == Fields.Count - 1 ? "" : ","));
			}

			// The with (nolock) hint reads the table without waiting for locks, so uncommitted
			// rows can be returned.
			Query.AppendLine("from " + DBEntityName + " with (nolock) ");

			if (ConditionFields.Count > 0)
			{
				Query.AppendLine("where");

				for (var i = 0; i < ConditionFields.Count; i++)
				{
					Query.AppendLine("\t" + ConditionFields[i] + " = " + ConditionValues[i] + (i == ConditionFields.Count - 1 ? "" : " AND "));
				}
				Query.AppendLine("/*where_exists*/");
			}
			else 
			{
				Query.AppendLine("/*where*/");
			}

			if (GroupByFields.Count > 0)
			{
				Query.AppendLine("Group By ");

				for (var i = 0; i < GroupByFields.Count; i++)
				{
					// Group and order entries are written as given, without bracketing.
					Query.AppendLine("\t" + GroupByFields[i] + (i == GroupByFields.Count - 1 ? "" : ","));
				}

				Query.AppendLine("/*group_exists*/");
			}
			else
			{
				Query.AppendLine("/*group*/");
			}

			if (OrderByFields.Count > 0)
			{
				Query.AppendLine("Order By ");

				for (var i = 0; i < OrderByFields.Count; i++)
				{
					Query.AppendLine("\t" + OrderByFields[i] + (i == OrderByFields.Count - 1 ? "" : ","));
				}

				Query.AppendLine("/*order_exists*/");
			}
			else
			{
				Query.AppendLine("/*order*/");
			}

		    return Query.ToString();
		}
	}
}
