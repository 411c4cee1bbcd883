/*
 * Fills in discipline theme IDs for group nodes in an unpacked product. GetData reads
 * dsStorage.xml from the directory in InData and looks up the node type whose TypeName is
 * 'группа'. For every node of that type, it asks the IDiscipThemeCoordinator service for an ID
 * built from the node caption and the training product. The storage file is rewritten only when
 * such a type exists, and either way the directory path is returned unchanged for the next step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Common;
using System.IO;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.BaseEngine.Utils;

namespace Campus.Catalog.Converter.Scorm
{
    /// <summary>
    /// Дополняет распакованный учебное пособие информацией о высших идентификаторах темы
    /// </summary>
    public class TDiscipGroupSetter : AbstractProductConverter
    {
        public override void Initialize(string InitializeString)
        {            
        }

        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string,object> PipeLineArguments)
        {

            //Распакованный продукт
            string StoragePath = Path.Combine((string)InData, "dsStorage.xml");
            if (!File.Exists(StoragePath)) { throw new TracedException(rsErrors.FileNotFound, StoragePath); }

            //будем искать дисциплину для группы
            NorlavexScormData storage = new NorlavexScormData();
            storage.ReadXml(StoragePath, System.Data.XmlReadMode.InferSchema);

            // When several type rows share this name, only the first one is used.
            System.Data.DataRow[] groups = storage.NodeType.Select("TypeName='группа'");
            if (groups.Length != 0)
            {
                IDiscipThemeCoordinator discipThemeCoordinator = this.Controller.Services.GetService<IDiscipThemeCoordinator>();
                NorlavexScormData.NodeTypeRow nodeType = (NorlavexScormData.NodeTypeRow)groups[0];
                System.Data.DataRow[] nodes = storage.Node.Select("NodeTypeID='" + nodeType.NodeTypeID.ToString() + "'");
                foreach (System.Data.DataRow rowVal in nodes)
                {
                    NorlavexScormData.NodeRow row = (NorlavexScormData.NodeRow)rowVal;
                    row.DiscipThemeID = discipThemeCoordinator.GetDiscipThemeID(row.Caption, TrainingProduct);
                }
                storage.WriteXml(StoragePath);
            }
            return InData;
        }
    }
}
