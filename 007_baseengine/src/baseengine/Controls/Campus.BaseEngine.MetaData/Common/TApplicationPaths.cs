/*
 * Exposes the running application's startup folder as the application path.
 */
using System;

using System.Windows.Forms;

namespace Campus.BaseEngine.MetaData.Common
{
    public class TApplicationPaths : IApplicationPaths
    {
        public String StartupPath
        {
            get { return Application.StartupPath;}
        }
    }
}
