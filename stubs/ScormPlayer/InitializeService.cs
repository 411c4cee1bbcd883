// Stand-in for the initialization web service of the Microsoft Learning Components SCORM player
// (BasicWebPlayer/InitializeService.asmx), which 025 TScormPlayer calls through its proxy: it registers the package
// (the folder with imsmanifest.xml) and creates the learner's attempt on it.
using System.Web.Services;

namespace ScormPlayer
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(Name = "InitializeServiceSoap", ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class InitializeService : WebService
    {
        [WebMethod]
        public long InitializeAttempt(string PackagePath, string LearnerID, string LearnerName)
        {
            return AttemptStore.CreateAttempt(PackagePath, LearnerID, LearnerName);
        }
    }
}
