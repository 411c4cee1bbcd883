/*
 * A product converter step that takes the personal lesson from the pipeline arguments. It finds
 * the training products of subkind-127 lessons in the same study contract and module and has
 * ProductLoader load each one. Initialize must run first, because it sets the loader class names
 * passed to every load. GetData also places a Summary temp path in the arguments under
 * SummaryTempPath and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.IO;

using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Scorm;
using Campus.Learning.Common.Data;

using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Utils.Settings;

namespace Campus.Learning.Summary
{
    public class SummaryLoader: AbstractProductConverter
    {
        public static readonly string SUMMARY_TEMPPATH_KEY = "SummaryTempPath";

        string[] LoaderClassNames;
        
        public override void Initialize(string InitializeString)
        {
            // Splitting on spaces and dropping empty entries turns "A  B" into two names, A and B.
            LoaderClassNames = InitializeString.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
        }


        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            string query = 
@"select tp.TPID
from TrainingProduct as tp
inner join TrainingProduct_Lesson as tpl on tp.TPID = tpl.TPID
inner join PersonalLesson as pl on tpl.PersonalLessonID = pl.PersonalLessonID
where pl.LessonSubkindID = 127 and tp.TPKindID <> 147 and pl.StudyContractID = {0} and pl.ModuleID = {1}";


            object obj;

            // A missing key throws; a value of another type fails the cast below with
            // InvalidCastException.
            if (!PipeLineArguments.TryGetValue("personalLesson", out obj))
            {
                throw new ArgumentException(@"отсутствует значение для personalLesson", @"PipeLineArguments");
            }

            IPersonalLesson personalLesson = (IPersonalLesson)PipeLineArguments["personalLesson"];

            IDbManager dbManager = Controller.Services.GetService<IDbManager>();

            DataTable dtTrainingProducts = dbManager["dbProgressRegister"].ExecuteTable(String.Format(query, personalLesson.StudyContractID, personalLesson.ModuleID));

            IEnumerable<int> enumTpids = dtTrainingProducts.Select().Select(new Func<DataRow, int>(row=>(int)row[0])).Distinct();

            NorlavexProgressRegister dsProgressRegisterExtended = (NorlavexProgressRegister) Controller.DataSets["dbProgressRegister"];

            IDataLoadersManager loadersManager = Controller.Services.GetService<IDataLoadersManager>();

            // Also deferred: each product row is fetched only when the load step below reaches it.
            IEnumerable<ITrainingProduct> enumNestedTPs = enumTpids.Select(new Func<int, ITrainingProduct>(tpid => (ITrainingProduct)loadersManager[dsProgressRegisterExtended.TrainingProduct].GetItem<DataRow>(tpid)));

            // The path is made of the system temp folder, the configured TempDirectoryName and
            // then Summary.
            string tempPath = Path.Combine(Path.Combine(Path.GetTempPath(), Controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "TempDirectoryName")), "Summary");

            // An existing value is kept, so the loader gets whatever path a caller already set.
            // The skip check below always uses tempPath.
            if (!PipeLineArguments.ContainsKey(SUMMARY_TEMPPATH_KEY))
            {
                PipeLineArguments.Add(SUMMARY_TEMPPATH_KEY, tempPath);
            }

            ProductLoader productLoader = new ProductLoader(Controller);

            // A product is skipped if the folder tempPath\TPID already exists. ToList runs every
            // existence check before the first load starts.
            enumNestedTPs.Where(tp => !Directory.Exists(Path.Combine(tempPath, tp.TPID.ToString()))).ToList().ForEach(tp => productLoader.LoadProduct(personalLesson, tp, LoaderClassNames, PipeLineArguments));

            // The result is always null; the loaded products and the temp path argument are the
            // outputs.
            return null;
        }
    }
}
