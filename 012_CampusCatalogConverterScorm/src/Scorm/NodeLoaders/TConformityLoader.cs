/*
 * Turns a single-row, two-cell HTML table into a "TextPair" data row. InitializeDataSetStructure
 * must run first: it merges the schema that defines the "TextPair" table into the dataset.
 * ParseNodeDataTable then reads the table at elements[index], parses both cells, and adds a row
 * linked to the node's NodeID.
 */
using System;
using System.Data;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Catalog.Converter.Common.Data;
using Campus.BaseEngine.Utils;
using System.IO;
using mshtml;


namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
	public class TConformityLoader : TAbstractNodeLoader
	{
		public override void InitializeDataSetStructure(DataSet dataSet)
		{
			DataSet tables = new DataSet();

			tables.ReadXmlSchema(
				Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexTextPair.xsd")
			);

			dataSet.Merge(tables);
		}

		public override int ParseNodeDataTable(NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, 
			ITrainingProduct TrainingProduct, string outputPath)
		{
			try
			{
				ParamMissedException.CheckParam((object)Node, "ParseNodeDataTable", "Node");
				
				// A non-table element makes this cast throw, and the general handler below wraps
				// that failure.
				IHTMLTable table = (IHTMLTable)elements[index];

				if (table.rows.length != 1) throw new TracedException("Количество строк в узле не равно единице");
				
				IHTMLTableRow row = (IHTMLTableRow)table.rows.item(0, 0);

				if (row.cells.length != 2) throw new TracedException("Количество столбцов не равно двум");

				string Text1 = parseHTML((IHTMLElement)row.cells.item(0, 0));
				string Text2 = parseHTML((IHTMLElement)row.cells.item(1, 0));

				DataRow iRow = Node.Table.DataSet.Tables["TextPair"].NewRow();

				iRow["NodeID"] = Node.NodeID;
				iRow["Text1"] = Text1;
				iRow["Text2"] = Text2;

				Node.Table.DataSet.Tables["TextPair"].Rows.Add(iRow);

				// Returns the position after the one element used, so index 4 gives 5.
				return index += 1;                                
			}
			catch (TracedException TE)
			{
				// Both handlers wrap every failure, including the row and cell count checks, in
				// one TracedException that keeps the cause.
				throw new TracedException("Ошибка обработки типа узла 8", TE);                
			}
			catch (Exception exc)
			{
				throw new TracedException("Ошибка обработки типа узла 8", exc);                
			}
		}
	}
}
