using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Common;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Catalog.Converter.Scorm
{
    /// <summary>
    /// Конвертер для создания xml описания бинарного продукта
    /// </summary>
    public class TCreateXmlDescription : AbstractProductConverter
    {
        public override void Initialize(string InitializeString)
        {
            //этот конвертер не использует начальную инициализацию
        }

        /// <summary>
        /// Создает XML описание бинарного файла и сохраняет его внутри любой временной директории а так же сохранняет внутри неё файлы продукта
        /// </summary>
        /// <param name="TrainingProduct">Данные об учебном продукте</param>
        /// <param name="InData">Путь к файлу учебного продукта</param>
        /// <returns>Путь к временной директории с xml описанием учебного продукта</returns>
        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            ParamMissedException.CheckParam(TrainingProduct, "TrainingProduct");
            ParamMissedException.CheckParam(InData, "InData");

            // InData must be the path of an existing file, not a directory.
            if (!(InData is string) || !File.Exists((string)InData)) { throw new TracedException("В качестве входного параметра команда TCreateXmlDescription ожидает строку - путь файлу учебного продукта."); }

            try
            {
                string TempDir = this.CreateTempDir();


                // Later pipeline steps read TemplateVersion as "2.1". When no argument dictionary
                // is passed, nothing is recorded.
                if (PipeLineArguments != null)
                {
                    if (PipeLineArguments.ContainsKey("TemplateVersion"))
                    {
                        PipeLineArguments["TemplateVersion"] = "2.1";
                    }
                    else
                    {
                        PipeLineArguments.Add("TemplateVersion", "2.1");
                    }
                }


                NorlavexScormData storage = new NorlavexScormData();
                System.Data.DataSet templateSchema = new System.Data.DataSet();

                //Добавляем в хранилище необходимые таблицы и колонки
                templateSchema.ReadXmlSchema(Path.Combine(this.Controller.ApplicationBasePath, "Data", "NorlavexAdditionalFiles.xsd"));
                // The merge adds the AdditionalFile table from the .xsd, which must exist before
                // rows are added to it below.
                storage.Merge(templateSchema);


                //Наполяем продукт
                NorlavexScormData.ProductRow CommonProductRow = storage.Product.NewProductRow();
                CommonProductRow.DiscipName = Controller.Services.GetService<IDiscipThemeCoordinator>().GetCurDiscipName(TrainingProduct);
                CommonProductRow.DiscipCode = Controller.Services.GetService<IDiscipThemeCoordinator>().GetCurDiscipCode(TrainingProduct);
                CommonProductRow.Description = String.Format("Автоматически конвертированный продукт. Дата конвертации: '{0}'.", DateTime.Now);
                CommonProductRow.TPCode = TrainingProduct.TPCode;
                CommonProductRow.TPKindName = "Рабочий учебник";
                storage.Product.Rows.Add(CommonProductRow);

                //Создадим рутовую ноду которая будет расцениваться как обычный бинарный файл
                NorlavexScormData.NodeRow BinaryNode = storage.Node.AddNodeRow(Guid.NewGuid().ToString(), storage.NodeType.FindOrAddNew("Бинарные данные"), null, 1, "Рабочий учебник", 0, 0);

                //Наполним таблицуы дополнительных файлов
                DataRow NewFilesRow = storage.Tables["AdditionalFile"].NewRow();
                // The file row points at the single root node created just above, which has no
                // parent.
                NewFilesRow["NodeID"] = BinaryNode.NodeID;
                NewFilesRow["FileName"] = Path.GetFileName((string)InData);
                storage.Tables["AdditionalFile"].Rows.Add(NewFilesRow);

                // dsStorage.xml and the product file sit side by side in the new temp directory.
                // The FileName stored in the row matches the name of the copied file.
                storage.WriteXml(Path.Combine(TempDir, "dsStorage.xml"));
                File.Copy((string)InData, Path.Combine(TempDir, Path.GetFileName((string)InData)));
                // Returns the directory rather than InData, so the next step receives a folder
                // containing dsStorage.xml.
                return TempDir;
            }
            catch (Exception ex)
            {
                throw new TracedException("При генерации xml описания рабочего ", ex);
            }
        }

    }
}
