/*
 * Registers player types with the abstract factory from a configuration section whose keys are IDs
 * and whose values are type names. A key holds either a single ID or an ID and a sub-ID separated
 * by a comma. Any failure, including a missing service, is wrapped in one traced exception.
 */
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using System;

namespace Campus.Learning.Common.Configurators
{
    public class TLearningProductPlayerFactoryConfigurator : IConfigurator
    {
        TController Controller;
        string SectionName = "LearningProductPlayerFactory";

        public TLearningProductPlayerFactoryConfigurator(TController Controller)
        {
            ParamMissedException.CheckParam(Controller, "ctor", "Controller");
            this.Controller = Controller;
        }

        #region IConfigurator

        public void Configure()
        {
            try
            {
                IAbstractFactory absFactory = Controller.Services.GetService<IAbstractFactory>();
                if (absFactory == null)
                    throw new TracedException(rsErrorMessages.FactoryNotFound);

                IConfigSettings settings = Controller.Services.GetService<IConfigSettings>();
                if (settings == null)
                    throw new TracedException(rsErrorMessages.SettingsNotFound);

                var sec = settings.GetSectionValues(SectionName);
                // A missing section is not an error; no players are registered.
                if (sec == null)
                    return;

                foreach (string readerTypeID in sec.Keys)
                {
                    Type readerType = TTypeLoader.LoadType(sec[readerTypeID].ToString());
                    string[] Ids = readerTypeID.Split(new char[] { ',' });
                    int ID = Convert.ToInt32(Ids[0]);
                    int subID = 0;
                    // Key "5" registers with ID 5 and sub-ID 0, and key "5,2" registers with ID 5
                    // and sub-ID 2; parts after the second are ignored, and a part that is not a
                    // number makes Convert.ToInt32 throw.
                    if (Ids.Length > 1)
                        subID = Convert.ToInt32(Ids[1]);

                    absFactory.RegisterPlayer(readerType, ID, subID);
                }
            }
            catch (Exception error)
            {
                throw new TracedException(rsErrorMessages.LearningProductPlayerFactoryConfiguratorError, error);
            }
        }
        #endregion


    }
}
