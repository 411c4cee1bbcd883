/*
 * Resolves the runtime types a learning session needs. It picks the player class that will run a
 * session, builds and caches loader pipelines per product kind from configuration, and maps
 * product kinds to result renderers. Player types are kept in an in-memory table keyed by lesson
 * subkind and an optional product kind. LoadLearningProductPlayer either looks a type up in that
 * table or uses the Scorm player type, then creates it with the session and the controller.
 * GetSessionResultRenderer calls LoadLearningProductPlayer and passes the new player into the
 * renderer's constructor. Configuration is read through the controller's IConfigSettings service,
 * which must already be registered when a loader or renderer is first requested.
 */
using System;
using System.Collections.Generic;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Common.PipeLine;
using Campus.Catalog.Converter.Common;
using System.Linq;
using Campus.Learning.Common.Data;

namespace Campus.Learning.Common
{
    /// <summary>
    /// Holds the controller it was built with, plus two tables filled over its lifetime: registered
    /// player types and product loader pipelines already built.
    /// </summary>
    public class TAbstractFactory : IAbstractFactory
    {
        private IController _Controller;
        public IController Controller
        {
            get { return _Controller; }
        }

        /// <summary>
        /// Keys are "subkind" or "subkind_productkind" strings built by RegisterPlayer and probed
        /// in the same forms by FindLearningProductPlayerType.
        /// </summary>
        private Dictionary<string, Type> PlayersTypes = new Dictionary<string, Type>();
        /// <summary>
        /// Pipelines cached by product kind; an entry appears only after GetProductLoader has
        /// created and initialized every command for that kind.
        /// </summary>
        private Dictionary<int, IPipeLine> ProductLoaders = new Dictionary<int, IPipeLine>();

        public TAbstractFactory(IController Controller)
        {
            ParamMissedException.CheckParam(Controller, "ctor", "Controller");
            _Controller = Controller;
        }

        public ILearningProductPlayer LoadLearningProductPlayer(IStudySession StudySession)
        {
            ParamMissedException.CheckParam(StudySession, "LoadLearningProductPlayer", "StudySession");
            try
            {
                Type PlayerType;
                // The cast assumes the controller is a TController; its workMode reports LIC,
                // which selects the Scorm player type by name instead of using the registration
                // table.
                if ((Controller as TController).workMode != EWorkMode.LIC)
                {
                    PlayerType = FindLearningProductPlayerType(StudySession);
                }
                else
                    PlayerType = Type.GetType("Campus.Learning.Scorm.Common.TScormPlayer, Campus.Learning.Scorm.Common");

                // The chosen type needs a constructor taking (session, controller). A null type or
                // a missing constructor makes Activator throw, and the catch below wraps that with
                // the original as the inner exception.
                ILearningProductPlayer Player = (ILearningProductPlayer)Activator.CreateInstance(PlayerType, new object[] { StudySession, Controller });
                return Player;
            }
            catch (Exception ex)
            {
                throw new TracedException("При поиске плеера для сессии произошла ошибка.", ex);
            }
        }

        public void ClearPlayer(IStudySession StudySession)
        {
            ParamMissedException.CheckParam(StudySession, "LoadLearningProductPlayer", "StudySession");
        }

        /// <summary>
        /// Registering the same subkind and product kind twice replaces the earlier type rather
        /// than failing.
        /// </summary>
        public void RegisterPlayer(Type playerType, int LessonSubKindID, int TPKindID)
        {
            ParamMissedException.CheckParam(playerType, "RegisterPlayer", "playerType");
            // A product kind of zero or below is left out of the key, so (3, 7) gives "3_7" and
            // (3, 0) gives "3". (0, 0) gives "0", the fallback key used when nothing more specific
            // matches.
            string key = LessonSubKindID.ToString() + ((TPKindID) > 0 ? "_" + TPKindID : "");
            try
            {
                if (PlayersTypes.ContainsKey(key))
                {
                    PlayersTypes[key] = playerType;
                }
                else
                {
                    PlayersTypes.Add(key, playerType);
                }
            }
            catch (Exception e)
            {
                throw new TracedException(rsErrorMessages.RegisterPlayerError, playerType.FullName, LessonSubKindID, e);
            }
        }

        /// <summary>
        /// Once a pipeline is built for a product kind, every later call returns that same
        /// instance.
        /// </summary>
        public IPipeLine GetProductLoader(int TPKindID)
        {
            try
            {
                if (ProductLoaders.ContainsKey(TPKindID))
                    return ProductLoaders[TPKindID];

                TPipeLine Result = new TPipeLine(TPKindID);

                // The section is read through the controller's IConfigSettings service, so that
                // service must be registered before the first call.
                PipeLineSection ValidatorSection = (PipeLineSection)(Controller.Services.GetService<IConfigSettings>()).GetSection<PipeLineSection>("PipeLineSection");
                if (ValidatorSection == null)
                    throw new TracedException(rsErrorMessages.SectionNotFound, "PipeLineSection");

                TProductLoaderPipeLineDescriptor LoaderDescriptor = ValidatorSection[TPKindID];
                if (LoaderDescriptor == null)
                    throw new TracedException(rsErrorMessages.ProductLoaderNotFound, TPKindID);

                Result.Version = LoaderDescriptor.Version;

                // Commands are added in the order the descriptor lists them, and the pipeline
                // keeps that order.
                foreach (TPipeLineCommandDescriptor item in LoaderDescriptor.command)
                {
                    Type CommandType = TTypeLoader.LoadType(item.ClassName, item.AssemblyName);
                    if (CommandType == null)
                        throw new TracedException(rsErrorMessages.TypeLoadError, item.ClassName + " " + item.AssemblyName);
                    // Each command class needs a public parameterless constructor. The controller
                    // is assigned before Initialize so that initialization can already use it.
                    Campus.Catalog.Converter.Common.PipeLineCommands.IPipeLineCommand CommandLine = (Campus.Catalog.Converter.Common.PipeLineCommands.IPipeLineCommand)Activator.CreateInstance(CommandType);
                    CommandLine.Controller = Controller;
                    CommandLine.Initialize(item.InitializeString);
                    Result.AddCommand(CommandLine);
                }

                // The pipeline is cached only after the loop, so if any command fails the kind
                // stays uncached and the next call rebuilds the whole pipeline.
                ProductLoaders.Add(TPKindID, Result);

                return Result;
            }
            catch (Exception e)
            {
                // Errors raised inside the try, including the section and descriptor checks above,
                // are wrapped once more in this exception.
                throw new TracedException(rsErrorMessages.ProductLoaderError, TPKindID, e);
            }
        }

        public ISessionResultRenderer GetSessionResultRenderer(IStudySession session)
        {
            // Returns null when no renderer is configured for the session's product kind.
            // Otherwise it creates a new player for the session and passes it as the renderer's
            // only constructor argument, so the renderer never gets a player the caller already
            // holds.
            if (!ResultRenderers.ContainsKey(session.TrainingProduct.TPKindID)) return null;
            return (ISessionResultRenderer)Activator.CreateInstance(ResultRenderers[session.TrainingProduct.TPKindID], 
                LoadLearningProductPlayer(session));
        }

        private Dictionary<int, Type> _resultRenderers;
        /// <summary>
        /// Built once, on first access, from the "SessionResultRenderer" configuration values. Each
        /// key is a comma-separated list of product kind ids that all map to the type named by its
        /// value; for example, key "2,5" maps kinds 2 and 5 to the same type.
        /// </summary>
        protected Dictionary<int, Type> ResultRenderers {
            get
            {
                if (_resultRenderers == null)
                {
                    _resultRenderers = new Dictionary<int, Type>();
                    var configrenderers = Controller.Services.GetService<IConfigSettings>().GetSectionValues("SessionResultRenderer");
                    foreach (String key in configrenderers.Keys)
                    {
                        foreach (string id in key.Split(','))
                        {
                            // An id that is not a number makes Convert.ToInt32 throw. An id that
                            // appears under two keys makes Add throw, so each id must be unique
                            // across all keys.
                            _resultRenderers.Add(Convert.ToInt32(id), TTypeLoader.LoadType((String)configrenderers[key]));
                        }
                    }
                }
                return _resultRenderers;
            }
        }
        
        #region Методы, привязанные к текущему способу получения десяток
        /// <summary>
        /// Returns the player type without creating it. When the session names a player type, the
        /// class name is read from the PlayerType table and matched against the FullName of
        /// registered types; no match gives null, which LoadLearningProductPlayer then fails to
        /// instantiate.
        /// </summary>
        private Type FindLearningProductPlayerType(IStudySession StudySession)
        {
            ParamMissedException.CheckParam(StudySession, "FindLearningProductPlayerType", "StudySession");
            // Способ 1. Плеер регистрируется явно с помощью метода запроса плагина
            if (!StudySession.IsPlayerTypeIDNull())
            {
                // Найдем в бд плагинов информацию об указанном
                NorlavexProgressRegister.PlayerTypeRow PlayersType = (Controller as TController).dsProgressRegister.PlayerType.AsQueryable()
                  .Where(p => p.PlayerTypeID == StudySession.PlayerTypeID).FirstOrDefault();
                // Найдем плагин, с именем класса как в бд плагинов. Пробежав по всем регистрированным в фабрике плагинам
                return PlayersTypes.Where(p => p.Value.FullName == PlayersType.PlayerClassName).Select(p => p.Value).FirstOrDefault();
            }

            // Способ по умолчанию
            Type PlayerClass = null;
            // The default path needs the personal lesson to get the subkind.
            if (StudySession.PersonalLesson == null)
                throw new TracedException(String.Format("Урок с для сессии {0} не найден.", StudySession.StudySessionID));

            // Lookup goes from most to least specific. For subkind 3 and product kind 7 it tries
            // "3_7", then "3", then the catch-all "0", and throws PlayerNotExists only when all
            // three are missing.
            string ts = StudySession.PersonalLesson.LessonSubkindID.ToString() + "_" + StudySession.TrainingProduct.TPKindID;
            if (!PlayersTypes.ContainsKey(ts))
            {
                if (!PlayersTypes.ContainsKey(StudySession.PersonalLesson.LessonSubkindID.ToString()))
                {
                    if (!PlayersTypes.ContainsKey("0"))
                        throw new TracedException(rsErrorMessages.PlayerNotExists, StudySession.PersonalLesson.LessonSubkindID);
                    else
                    {
                        PlayerClass = PlayersTypes["0"];
                        return PlayerClass;
                    }
                }
            }
            // This point is reached only when "subkind_productkind" or plain "subkind" is
            // registered; the combined key wins when both exist.
            if (PlayersTypes.ContainsKey(ts))
                PlayerClass = PlayersTypes[ts];
            else
                PlayerClass = PlayersTypes[StudySession.PersonalLesson.LessonSubkindID.ToString()];

            return PlayerClass;
        }
        #endregion
    }

    /// <summary>
    /// Adapts the controller's service collection to System.IServiceProvider, so components that
    /// take the standard interface resolve the same registered services.
    /// </summary>
    public class TControllerServiceProvider : System.IServiceProvider
    {
        private IController Controller;

        public TControllerServiceProvider(IController controller)
        {
            Controller = controller;
        }

        public object GetService(Type serviceType)
        {
            // Each call asks the controller again, so services registered after this adapter was
            // created are still found.
            return Controller.Services.GetService(serviceType);
        }
    }
}
