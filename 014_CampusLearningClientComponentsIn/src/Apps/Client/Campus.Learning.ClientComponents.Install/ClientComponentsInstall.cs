/*
 * Runs a batch script from the installed application folder during setup through a windowless
 * cmd.exe, waiting for it to end. Install runs reg.bat and Uninstall runs unreg.bat; the base step
 * runs only after exit code zero, and any failure is shown in a message box, then rethrown.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Configuration.Install;
using System.IO;

namespace Campus.Learning.ClientComponents.Install
{

    [RunInstaller(true)]
    public class ClientComponentsInstall : Installer
    {
        public override void Install(IDictionary stateSaver)
        {
            // If the applocation parameter is missing, Path.Combine throws and the catch block
            // reports it.
            string appLocation = this.Context.Parameters["applocation"];
            try
            {
                Process pr = new Process();
                pr.StartInfo.CreateNoWindow = true;
                pr.StartInfo.WorkingDirectory = Environment.ExpandEnvironmentVariables(@"%systemroot%\system32\");
                pr.StartInfo.FileName = "cmd.exe";
                // Quoting keeps a path with spaces as one argument; /c ends cmd when the script
                // finishes.
                pr.StartInfo.Arguments = "/c \"" + Path.Combine(appLocation, "reg.bat") + "\"";
                pr.Start();
                pr.WaitForExit();

                        // A nonzero code, such as 1, becomes the exception message, so
                        // base.Install is skipped.
                        if (pr.ExitCode != 0)
                        {
                       
                            throw new Exception(pr.ExitCode.ToString());
                        }
                        base.Install(stateSaver);
               
            }
            catch (Exception exp)
            {
                MessageBox.Show(appLocation+" "+exp.ToString());
                throw new Exception(exp.ToString());
            }
          }
        public override void Uninstall(IDictionary savedState)
        {
            string appLocation = this.Context.Parameters["applocation"];
            try
            {
                Process pr = new Process();
                pr.StartInfo.CreateNoWindow = true;
                pr.StartInfo.WorkingDirectory = Environment.ExpandEnvironmentVariables(@"%systemroot%\system32\");
                pr.StartInfo.FileName = "cmd.exe";
                pr.StartInfo.Arguments = "/c \"" + Path.Combine(appLocation, "unreg.bat") + "\"";
                pr.Start();
                pr.WaitForExit();
                if (pr.ExitCode != 0)
                {
                    // As in Install, base.Uninstall runs only after a zero exit code.
                    throw new Exception(pr.ExitCode.ToString());
                }
                base.Uninstall(savedState);
            }
            catch (Exception exp)
            {
                MessageBox.Show(appLocation + " " + exp.ToString());
                throw new Exception(exp.ToString());
            }
        }
    }

}
