/*
 * Turns an unpacked catalog directory's dsStorage.xml into a course XML file in the older
 * logic-scheme layout. GetData first widens a NorlavexScormData set with the tables of
 * NorlavexLogicSchema.xsd and then loads the storage into it. It picks the node type named
 * 'Логическая схема' and writes one Scheme element per node of that type. Each scheme gets one
 * block per answer, ordered by Position, and a mask string recording which answer pairs are linked
 * in AnswerLink. The document is saved under the directory given to Initialize and named after the
 * product code, and the input path is passed on unchanged.
 */
using System;
using System.IO;
using System.Linq;
using Campus.Catalog.Converter.Common.Data;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common;
using System.Xml;
using Campus.Catalog.Converter.Scorm.Data;
using System.Data;
using System.Xml.Schema;
using System.Collections.Generic;

namespace Campus.Catalog.Converter.Scorm
{
    public class TConverToOldLogicShemaXML : AbstractProductConverter
    {
        /// <summary>
        /// The whole initialize string is kept as the output directory; GetData joins it with the
        /// cleaned product code to form the file name.
        /// </summary>
        public override void Initialize(string InitializeString)
        {
            //Здесь должен быть указан путь
            this.ResultPath = InitializeString;
        }

        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            ParamMissedException.CheckParam(TrainingProduct, "TrainingProduct");
            ParamMissedException.CheckParam(InData, "InData");
            //В апз идет ожидается директория с распакованым каталогом
            //сначала сделаем проверку входных даннх
            if (!(InData is string)) { throw new TracedException("В качестве входного параметра команда TConverToOldLogicShemaXML ожидает строку - путь к каталогу , содержищему файл dsStorage.xml"); }

            // InData must be the unpacked directory itself; dsStorage.xml is looked for directly
            // inside it, not in subfolders.
            string StoragePath = Path.Combine((string)InData, "dsStorage.xml");
            if (!File.Exists(StoragePath)) { throw new TracedException(rsErrors.FileNotFound, StoragePath); }

            try
            {
                NorlavexScormData storage = new NorlavexScormData();
                DataSet templateSchema = new DataSet();
                // Merging the tables of NorlavexLogicSchema.xsd before ReadXml means the Answer
                // and AnswerLink tables, which are reached by name below, exist even when the
                // stored file holds no rows for them; InferSchema then adds whatever else the file
                // contains.
                templateSchema.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexLogicSchema.xsd"));
                storage.Merge(templateSchema, true, MissingSchemaAction.Add);
                storage.ReadXml(StoragePath, XmlReadMode.InferSchema);

                //Получим строку с табблицей типов узлов для типа логической схемы
                NorlavexScormData.NodeTypeRow nodetype = storage.NodeType.FindByNodeTypeName("Логическая схема");
                if (nodetype == null) { throw new TracedException("Тип узла '{0}' не найден.", "Логическая схема"); }


                string DisciplinName = "";
                // With an empty Product table, the name and discipline attributes fall back to an
                // empty string.
                if (storage.Product.Rows.Count > 0)
                {
                    NorlavexScormData.ProductRow p1 = (NorlavexScormData.ProductRow)storage.Product.Rows[0];
                    DisciplinName = p1.DiscipName;
                }

                //Создадим новый ХМЛ документ
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode rootnode = xmlDoc.CreateElement("course");
                AddAttribute(xmlDoc, rootnode, "name", DisciplinName);
                AddAttribute(xmlDoc, rootnode, "discipline", DisciplinName);
                // TPNameNII is used when it has text, otherwise TPCode; for example, an empty
                // TPNameNII and a TPCode of 'X1' give code='X1'.
                AddAttribute(xmlDoc, rootnode, "code", string.IsNullOrEmpty(TrainingProduct.TPNameNII) ? TrainingProduct.TPCode : TrainingProduct.TPNameNII);
                xmlDoc.AppendChild(rootnode);
                // Scheme ids are numbered 1, 2, 3 and so on, in the order GetNodeRows returns the
                // nodes, independent of any id stored in the data.
                int position = 1;
                //Для каждого найденного узла, даобавим его внутрь
                foreach (NorlavexScormData.NodeRow node in nodetype.GetNodeRows())
                {
                    XmlNode SchemeNode = xmlDoc.CreateElement("Scheme");
                    AddAttribute(xmlDoc, SchemeNode, "id", position++);
                    AddAttribute(xmlDoc, SchemeNode, "name", node.Caption);
                    rootnode.AppendChild(SchemeNode);

                    //Найдем строчки с ответами на данный уровень и создадим узлы bloсk, каторые и будут соответсвовать строкам
                    DataRow[] AnswerRows = storage.Tables["Answer"].Select("NodeID='" + node.NodeID.ToString() + "'", "Position");
                    foreach (DataRow row in AnswerRows)
                    {
                        string AnswerText = (string)row["AnswerText"];

                        //Проверим не присутствуют ли в тексте ссылки на картинки
                        if (System.Text.RegularExpressions.Regex.IsMatch(AnswerText, "<img[^>]*>"))
                        {
                            throw new TracedException("Слайд лекция содержит картинки.");
                        }

                        //Создадим ноду block
                        XmlNode blockNode = xmlDoc.CreateElement("block");
                        AddAttribute(xmlDoc, blockNode, "id", row["Position"]);
                        AddAttribute(xmlDoc, blockNode, "font", "10");
                        // Every tag is stripped, so '<b>Yes</b> or no' becomes the block text 'Yes
                        // or no'.
                        blockNode.InnerText = System.Text.RegularExpressions.Regex.Replace(AnswerText, "<[^>]*>", "");
                        SchemeNode.AppendChild(blockNode);
                    }

                    //Составим матрицу
                    //Пройдемся по всем строкам и выберем те, которые имеют подстроки
                    //Пройдемся по таблице AnwserLink и составим таблицу со строками, пары в которых имеют одного родителя
                    String mask = "";
                    // The mask is an n-by-n matrix flattened row by row: row i is the parent
                    // answer, column j is the child, and '1' marks an AnswerLink row with that
                    // FirstAnswerID/SecondAnswerID pair. With answers A and B and a single link
                    // A→B, the mask is '0100'. Adding an int to the string appends its digit.
                    for (int i = 0; i < AnswerRows.Length; i++)
                    {
                        DataRow ParentRow = AnswerRows[i];
                        for (int j = 0; j < AnswerRows.Length; j++)
                        {
                            DataRow ChildRow = AnswerRows[j];
                            DataRow[] LinkRows = storage.Tables["AnswerLink"].Select("FirstAnswerID='" + ParentRow["AnswerID"].ToString() + "' AND SecondAnswerID = '" + ChildRow["AnswerID"].ToString() + "'");
                            if (LinkRows.Length > 0)
                            {
                                mask += 1;
                            }
                            else
                            {
                                mask += 0;
                            }
                        }
                    }

                    XmlNode maskNode = xmlDoc.CreateElement("mask");
                    maskNode.InnerText = mask;
                    SchemeNode.AppendChild(maskNode);


                }

                // Slashes and backslashes are removed from the product code so it cannot add
                // directory levels; 'AB/01' is written as 'AB01.xml'.
                string ResultFile = Path.Combine(this.ResultPath, TrainingProduct.TPCode.Replace("/", "").Replace("\\", "") + ".xml");
                xmlDoc.Save(ResultFile);

                // The input directory is returned so that the next converter in the pipeline works
                // on the same unpacked catalog.
                return InData;

            }
            catch (Exception ex)
            {
                // Every failure inside the try, including the TracedExceptions raised above,
                // reaches the caller wrapped in this one message, with the cause kept as the inner
                // exception.
                throw new TracedException("При конвертации слайд лекции в старый формат произошла ошибка.", ex);
            }
        }

        /// <summary>
        /// The attribute text is value.ToString(); all four arguments are passed through
        /// ParamMissedException checks before the attribute is created.
        /// </summary>
        private void AddAttribute(XmlDocument xmlDoc, XmlNode RootNode, string name, object value)
        {
            ParamMissedException.CheckParam(xmlDoc, "xmlDoc");
            ParamMissedException.CheckParam(RootNode, "RootNode");
            ParamMissedException.CheckNotEmptyString(name, "name");
            ParamMissedException.CheckParam(value, "value");


            XmlAttribute attr = xmlDoc.CreateAttribute(name);
            attr.Value = value.ToString();
            RootNode.Attributes.Append(attr);
        }
        
        string ResultPath;
    }
}
