/*
 * Builds a database-backed mark evaluator for the controller and registers it as the
 * IMarkEvaluator service, so later lookups of that interface get this one instance.
 */
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Learning.Common.Evaluators;

namespace Campus.Learning.Common.Configurators
{
    public class TEvaluatorConfigurator:IConfigurator
    {
        TController Controller;
        
        public TEvaluatorConfigurator(TController Controller)
        {
            ParamMissedException.CheckParam(Controller, "ctor", "Controller");
            this.Controller = Controller;
        }

        #region IConfigurator
        
        public void Configure()
        {
            IConfigSettings settings = Controller.Services.GetService<IConfigSettings>();
            var sec = settings.GetSectionValues("GlobalSettings");
            
            TDBMarkEvaluator DBMarkEvaluator = new TDBMarkEvaluator(Controller);
            
            Controller.Services.RegisterService(typeof(IMarkEvaluator), DBMarkEvaluator);
        }
        #endregion


    }
}
