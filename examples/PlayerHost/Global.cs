using System;
using System.Web;
using Campus.BaseEngine.Utils.Settings;
using Campus.Learning.Common;
using Campus.Learning.UniversalPlayer.HtmlToImage;

namespace PlayerHost
{
    /// <summary>
    /// Global.asax сайта: контроллер 015, как его строит веб-оболочка (032 Global), служба HtmlToImage и фабрика плееров
    /// серверной редакции вместо фабрики LIC (ее получают и страница, и обработчики).
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            var controller = new TController();
            controller.ApplicationBasePath = HttpRuntime.AppDomainAppPath;
            controller.Initialize();
            controller.Services.RegisterService(typeof(IHtmlToImageConverter),
                new HtmlToImageConverter(controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "RootHtmlToImageCache")));
            var lic = controller.Services.GetService<IAbstractFactory>();
            controller.Services.UnRegisterService(typeof(IAbstractFactory));
            controller.Services.RegisterService(typeof(IAbstractFactory), new ServerEditionFactory(lic));
            Application["Controller"] = controller;
        }
    }
}
