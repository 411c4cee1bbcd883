using System.Web.Script.Serialization;
using System.Web;
using System.Windows.Forms;
using System.ServiceModel;
using Campus.Learning.VoiceRecognition.ActiveX.Common;
using Campus.Learning.VoiceRecognition.Common;
using Campus.Learning.VoiceRecognition.Component.VoiceService;
using NAudio.Wave;
using System.Collections.Concurrent;

namespace Campus.Learning.VoiceRecognition.Component
{
}
