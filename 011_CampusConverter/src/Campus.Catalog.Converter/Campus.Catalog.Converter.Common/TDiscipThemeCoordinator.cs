using System;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Common
{
    /// <summary>
    /// Дисциплина продукта и темы дисциплины по каталогу (база dbCatalog: TrainingProduct, Discip, DiscipTheme)
    /// </summary>
    public class TDiscipThemeCoordinator : IDiscipThemeCoordinator
    {
        private readonly IController Controller;

        public TDiscipThemeCoordinator(IController Controller)
        {
            ParamMissedException.CheckParam(Controller, "ctor", "Controller");
            this.Controller = Controller;
        }

        private IDataBase Catalog
        {
            get { return Controller.Services.GetService<IDbManager>()["dbCatalog"]; }
        }

        /// <summary>
        /// Код темы дисциплины продукта по ее названию
        /// </summary>
        public int GetDiscipThemeID(string themeName, ITrainingProduct TrainingProduct)
        {
            object id = Catalog.ExecuteScalar(
                "select t.DiscipThemeID from DiscipTheme t inner join TrainingProduct p on p.DiscipID = t.DiscipID where p.TPID = @TPID and t.Name = @Name",
                new TParamInfo("@TPID", TrainingProduct.TPID), new TParamInfo("@Name", (themeName ?? "").Trim()));
            if (id == null || id == DBNull.Value)
                throw new TracedException("Тема '{0}' не найдена в дисциплине продукта {1}.", themeName, TrainingProduct.TPCode);
            return Convert.ToInt32(id);
        }

        public string GetCurDiscipName(ITrainingProduct TrainingProduct)
        {
            return GetDiscip(TrainingProduct, "Name");
        }

        public string GetCurDiscipCode(ITrainingProduct TrainingProduct)
        {
            return GetDiscip(TrainingProduct, "Code");
        }

        private string GetDiscip(ITrainingProduct TrainingProduct, string column)
        {
            object value = Catalog.ExecuteScalar(
                "select d." + column + " from Discip d inner join TrainingProduct p on p.DiscipID = d.DiscipID where p.TPID = @TPID",
                new TParamInfo("@TPID", TrainingProduct.TPID));
            if (value == null || value == DBNull.Value)
                throw new TracedException("Дисциплина продукта {0} не найдена в каталоге.", TrainingProduct.TPCode);
            return (string)value;
        }
    }
}
