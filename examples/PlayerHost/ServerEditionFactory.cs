using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Common.PipeLine;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;

namespace PlayerHost
{
    /// <summary>
    /// Фабрика плееров серверной редакции: контроллер LIC (workMode всегда LIC) отдает любой сессии TScormPlayer, вне
    /// режима LIC TAbstractFactory создает плеер по LearningProductPlayerFactory (подвид занятия[,вид продукта], "0");
    /// отрисовщик результата получает этот плеер; остальное - фабрика контроллера.
    /// </summary>
    public class ServerEditionFactory : IAbstractFactory
    {
        private readonly IAbstractFactory lic;

        public ServerEditionFactory(IAbstractFactory lic)
        {
            this.lic = lic;
        }

        public IController Controller { get { return lic.Controller; } }

        public ILearningProductPlayer LoadLearningProductPlayer(IStudySession session)
        {
            var type = (Type)typeof(TAbstractFactory).GetMethod("FindLearningProductPlayerType", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(lic, new object[] { session });
            return (ILearningProductPlayer)Activator.CreateInstance(type, new object[] { session, Controller });
        }

        public ISessionResultRenderer GetSessionResultRenderer(IStudySession session)
        {
            Hashtable section = Controller.Services.GetService<IConfigSettings>().GetSectionValues("SessionResultRenderer");
            string key = section.Keys.Cast<string>().FirstOrDefault(k => k.Split(',').Contains(session.TrainingProduct.TPKindID.ToString()));
            return key == null ? null : (ISessionResultRenderer)Activator.CreateInstance(TTypeLoader.LoadType((string)section[key]), LoadLearningProductPlayer(session));
        }

        public IPipeLine GetProductLoader(int TPKindID) { return lic.GetProductLoader(TPKindID); }
        public void RegisterPlayer(Type playerType, int LessonSubKindID, int TPKindID) { lic.RegisterPlayer(playerType, LessonSubKindID, TPKindID); }
        public void ClearPlayer(IStudySession session) { lic.ClearPlayer(session); }
    }
}
