/*
 * Registers table loaders for the progress register dataset with the shared loader manager, sets
 * loading options for each table, and then loads the small lookup tables up front. Loaders and
 * their options are set before any GetItems call, so each eager load runs with the settings chosen
 * here. The controller's work mode changes the steps. In LIC mode it passes a flag to the personal
 * lesson loader and replaces a column with a constant expression. The player type table loads only
 * outside LIC, and the file type table loads only in BELRONO mode.
 */
using System.Data;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;

namespace Campus.Learning.Common.Configurators
{
    public class TDataManagerConfigurator:IConfigurator
    {
        /// <summary>
        /// Held for the service lookups and dataset access that Configure does.
        /// </summary>
        TController Controller;
        
        public TDataManagerConfigurator(TController Controller)
        {
            // The controller argument is checked before it is stored, because Configure
            // dereferences it with no further checks.
            ParamMissedException.CheckParam(Controller, "ctor", "Controller");
            this.Controller = Controller;
        }

        #region IConfigurator
        
        public void Configure()
        {
            //Со вложенными таблицами
            IDataLoadersManager dataLoaderManager = Controller.Services.GetService<IDataLoadersManager>();
            // Only the personal lesson loader gets the whole dataset and a flag that is true just
            // in LIC mode; the other loaders get their table, the loader manager and the database
            // manager.
            dataLoaderManager.RegisterLoader(Controller.dsProgressRegister.PersonalLesson, new TPersonalLessonLoader(Controller.dsProgressRegister.PersonalLesson, dataLoaderManager, Controller.Services.GetService<IDbManager>(),Controller.dsProgressRegister,Controller.workMode == EWorkMode.LIC));
            dataLoaderManager.RegisterLoader(Controller.dsProgressRegister.StudyContract, new TStudyContractLoader(Controller.dsProgressRegister.StudyContract, dataLoaderManager, Controller.Services.GetService<IDbManager>()));
            dataLoaderManager.RegisterLoader(Controller.dsProgressRegister.Protocol, new TProtocolLoader(Controller.dsProgressRegister.Protocol, dataLoaderManager, Controller.Services.GetService<IDbManager>()));
            dataLoaderManager.RegisterLoader(Controller.dsProgressRegister.TrainingProduct, new TTrainingProductLoader(Controller.dsProgressRegister.TrainingProduct, dataLoaderManager , Controller.Services.GetService<IDbManager>()));
            dataLoaderManager.RegisterLoader(Controller.dsProgressRegister.ctg_TPKind, new TSimpleTableLoader(Controller.dsProgressRegister.ctg_TPKind, dataLoaderManager, Controller.Services.GetService<IDbManager>()));

            //Выборки без вложенных таблиц
            dataLoaderManager[Controller.dsProgressRegister.StudyContract].DoLoadChildRows = false;
            // Three of the newly registered loaders have child-row loading turned off, so fetching
            // them does not pull their related rows.
            dataLoaderManager[Controller.dsProgressRegister.TrainingProduct].DoLoadChildRows = false;
            dataLoaderManager[Controller.dsProgressRegister.PersonalLesson].DoLoadChildRows = false;

            // lst_ModuleName gets a plain table loader through the helper; further down its child
            // rows are switched off and it is loaded with the other lookup tables.
            RegisterSimpleTable(Controller.dsProgressRegister.lst_ModuleName);
            
            //ProgressRegister      
            dataLoaderManager[Controller.dsProgressRegister.TrainingProduct].DataBaseName = "dbProgressRegister";
            // These database names match those that TLICDbConfigurator registers with the database
            // manager, where dbProgressRegister and dbBELRONOResult are pointed at local .mdb
            // files.
            dataLoaderManager[Controller.dsProgressRegister.FileInfo].DataBaseName = "dbCatalog";
            dataLoaderManager[Controller.dsProgressRegister.FileType].DataBaseName = "dbCatalog";
            dataLoaderManager[Controller.dsProgressRegister.FileType].DoLoadChildRows = false;
            // PlayerType is bound to dbBELRONOResult but is loaded below only when the mode is not
            // LIC.
            dataLoaderManager[Controller.dsProgressRegister.PlayerType].DataBaseName = "dbBELRONOResult";           

            //----------------------------------------------------------------------------------------------------------------------------
            IDbManager dbManager = Controller.Services.GetService<IDbManager>();

            // The four edu_ tables get signed-table loaders that share the one database manager
            // fetched just above.
            dataLoaderManager.RegisterLoader(Controller.dsProgressRegister.edu_AttemptNumber, new TSignedTableLoader(Controller.dsProgressRegister.edu_AttemptNumber, dataLoaderManager, dbManager));
            dataLoaderManager.RegisterLoader(Controller.dsProgressRegister.edu_Evaluation, new TSignedTableLoader(Controller.dsProgressRegister.edu_Evaluation, dataLoaderManager, dbManager));
            dataLoaderManager.RegisterLoader(Controller.dsProgressRegister.edu_TestCondition, new TSignedTableLoader(Controller.dsProgressRegister.edu_TestCondition, dataLoaderManager, dbManager));
            dataLoaderManager.RegisterLoader(Controller.dsProgressRegister.edu_TestConditionMap, new TSignedTableLoader(Controller.dsProgressRegister.edu_TestConditionMap, dataLoaderManager, dbManager));


            if (Controller.workMode == EWorkMode.LIC)
            {
                // Setting an expression makes the column computed, so in LIC mode every personal
                // lesson row reads 0 in TPLessonIDColumn whatever the loader fetches.
                Controller.dsProgressRegister.PersonalLesson.TPLessonIDColumn.Expression = "0";
            }

            //----------------------------------------------------------------------------------------------------------------------------
            dataLoaderManager[Controller.dsProgressRegister.edu_AttemptNumber].DoLoadChildRows = false;
            // Child-row loading is switched off for these lookup tables before they are loaded, so
            // the GetItems calls below fill only the tables themselves.
            dataLoaderManager[Controller.dsProgressRegister.edu_ModDiscipGroup].DoLoadChildRows = false;
            dataLoaderManager[Controller.dsProgressRegister.edu_ModDiscipGroupMap].DoLoadChildRows = false;
            dataLoaderManager[Controller.dsProgressRegister.edu_TestConditionMap].DoLoadChildRows = false;
            dataLoaderManager[Controller.dsProgressRegister.edu_TestCondition].DoLoadChildRows = false;
            dataLoaderManager[Controller.dsProgressRegister.lst_ModDiscip].DoLoadChildRows = false;
            dataLoaderManager[Controller.dsProgressRegister.edu_LessonSubkind].DoLoadChildRows = false;
            dataLoaderManager[Controller.dsProgressRegister.lng_Language].DoLoadChildRows = false;
            dataLoaderManager[Controller.dsProgressRegister.lst_ModuleName].DoLoadChildRows = false;
            dataLoaderManager[Controller.dsProgressRegister.lst_ModDiscipVersion].DoLoadChildRows = false;
            dataLoaderManager[Controller.dsProgressRegister.lst_Module].DoLoadChildRows = false;

            //Завантажимо дрібні таблиці
            dataLoaderManager[Controller.dsProgressRegister.edu_AttemptNumber].GetItems("");
            // Each call fills one lookup table now, so later code can read it straight from the
            // dataset; lst_MarkKind is loaded here although its child-row switch is left
            // unchanged.
            dataLoaderManager[Controller.dsProgressRegister.edu_ModDiscipGroup].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.lst_ModDiscip].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.edu_ModDiscipGroupMap].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.edu_TestCondition].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.edu_TestConditionMap].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.ctg_TPKind].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.lng_Language].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.edu_LessonSubkind].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.lst_MarkKind].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.lst_ModuleName].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.lst_ModDiscipVersion].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.lst_Module].GetItems("");

            //Завантажимо дрібні мневнікові таблиці
            dataLoaderManager[Controller.dsProgressRegister.lang_LessonSubkind].GetItems("");
            // The lang_ tables and edu_Evaluation load with whatever child-row setting their
            // loaders already have, since none is changed above.
            dataLoaderManager[Controller.dsProgressRegister.lang_MarkKind].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.lang_ModDiscip].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.lang_Module].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.lang_ModuleName].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.lang_TPKind].GetItems("");
            dataLoaderManager[Controller.dsProgressRegister.edu_Evaluation].GetItems("");

            if (Controller.workMode != EWorkMode.LIC)
            {
                // PlayerType is filled in every work mode except LIC.
                dataLoaderManager[Controller.dsProgressRegister.PlayerType].GetItems("");
            }

            if (Controller.workMode == EWorkMode.BELRONO)
            {               
                // FileType uses the typed GetItems overload and is filled only in BELRONO mode; in
                // any other mode it stays empty after Configure.
                dataLoaderManager[Controller.dsProgressRegister.FileType].GetItems<DataRow>("");
            }
        }

        /// <summary>
        /// Does the same as the RegisterLoader calls in Configure but fetches the loader manager
        /// from services on each call.
        /// </summary>
        private void RegisterSimpleTable(DataTable table)
        {
            Controller.Services.GetService<IDataLoadersManager>().RegisterLoader(table, new TSimpleTableLoader(table, Controller.Services.GetService<IDataLoadersManager>(), Controller.Services.GetService<IDbManager>()));
        }
        #endregion

    }
}
