/*
 * Fills the loader registry from configuration. Configure reads the node-loaders section, creates
 * one loader per descriptor by reflection, gives each the controller and its own list of
 * replacement rules, and registers it with the manager under the descriptor's node type name. The
 * constructor rejects a null manager or controller. Configure needs the controller's services to
 * supply IConfigSettings.
 */
using System;
using System.Collections.Generic;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils.Settings;
using Campus.BaseEngine.Utils;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
    public class TNodeLoadersConfigurator
    {
        private INodeLoadersManager manager;
        IController Controller;

        public TNodeLoadersConfigurator(INodeLoadersManager manager, IController Controller)
        {
            ParamMissedException.CheckParam(manager, "ctor", "manager");
            ParamMissedException.CheckParam(Controller, "ctor", "Controller");

            this.manager = manager;
            this.Controller = Controller;
        }

        public void Configure()
        {
            IConfigSettings configSettings = Controller.Services.GetService<IConfigSettings>();

            NodeLoadersManagerSection section = configSettings.GetSection<NodeLoadersManagerSection>("NodeLoadersManagerSection");

            foreach (var nodeLoaderInfo in section.NodeLoader)
            {
                // The configured type needs a public parameterless constructor and must implement
                // INodeLoader, or activation or the cast throws.
                var loader = (INodeLoader)Activator.CreateInstance(nodeLoaderInfo.GetNodeLoaderType());                                                  
                
                loader.Controller = Controller;
                // Each loader gets a separate list, so changes one loader makes to its rules stay
                // with that loader. A section with no replacements yields an empty list, not null.
                loader.RegularReplacement = section.RegularReplacement != null ? new List<SReplaceKeyValue>(section.RegularReplacement) : new List<SReplaceKeyValue>();

                manager.RegisterNodeLoader(nodeLoaderInfo.NodeTypeName, loader);

            }

        }


    }
}
