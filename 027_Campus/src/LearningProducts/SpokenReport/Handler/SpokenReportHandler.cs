/*
 * Handles AJAX requests for the spoken-report grading of a study session named by the session_id
 * query parameter. Once the session is found, action=initialize returns the session's works from
 * SessionWorkLoader as JSON. Action=update parses a JSON Rating from the data form field, stores
 * it in the session state under the position given by pos, and saves the session. A missing or
 * unknown session and a bad position get 403, and an unknown action gets 400.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Diagnostics;
using System.Runtime.Serialization.Json;
using System.Text;
using Campus.Learning.Common;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Common.Data;


namespace Campus.Learning.SpokenReport
{
    public class SpokenReportHandler : IHttpHandler, IRequiresSessionState 
    {
        /// <summary>
        /// The action query parameter is compared to these values with ==, so only an exact,
        /// case-sensitive match selects a branch.
        /// </summary>
        static readonly string INITIALIZE_ACTION = "initialize";
        static readonly string UPDATE_ACTION = "update";

        static readonly string SESSIONID_KEY = "session_id";
        static readonly string ACTION_KEY = "action";
        static readonly string POSITION_KEY = "pos";
        static readonly string DATA_KEY = "data";

        /// <summary>
        /// Returning false makes ASP.NET create a new handler for each request.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Read from application state on every access, so an IController must be stored under
        /// "Controller" before any request reaches the handler.
        /// </summary>
        public IController Controller 
        {
            get { return (IController)HttpContext.Current.Application["Controller"]; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Writes the object with DataContractJsonSerializer using its runtime type, then
            // decodes the bytes as UTF-8. The same text is sent to the client and saved as session
            // state.
            Func<object, string> serialize = obj => {
                byte[] result = null;
                using (var ms = new MemoryStream()) 
                {
                    var ser = new DataContractJsonSerializer(obj.GetType());
                    ser.WriteObject(ms, obj);
                    result = ms.ToArray();
                }
                return Encoding.UTF8.GetString(result);
            };

            Guid sessionID;
            // A missing session_id is null, and TryParse fails on null, so that case also ends
            // here with 403.
            if (!Guid.TryParse(context.Request.QueryString[SESSIONID_KEY], out sessionID))
            {
                Trace.TraceError("запрос к хэндлеру без указания идентификатора сессии комбата");
                context.Response.StatusCode = 403;
                return;
            }

            IStudySession studySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession(sessionID);
            if (studySession == null)
            {
                Trace.TraceError("запрос к хэндлеру с несуществующей сессией комбата {0}", sessionID);
                context.Response.StatusCode = 403;
                return;
            }

            try
            {
                var action = context.Request.QueryString[ACTION_KEY];
                if (action == INITIALIZE_ACTION)
                {
                    // A NoWorkException raised while loading is caught at the end of the method.
                    var works = new SessionWorkLoader(Controller).Load(studySession);
                    var workParam = serialize(works);
                    context.Response.Write(workParam);
                    context.Response.Flush();
                }
                else if (action == UPDATE_ACTION)
                {
                    var positionHandler = context.Request.QueryString[POSITION_KEY];
                    int positionNumber;
                    if (positionHandler == null || !int.TryParse(positionHandler, out positionNumber))
                    {
                        Trace.TraceError("в запросе для получения творческой работы неуказан номер позиции");
                        context.Response.StatusCode = 403;
                        return;
                    }

                    // Positions are 1-based and MAX_WORK_COUNT is allowed, so 0 and MAX_WORK_COUNT
                    // + 1 are both refused.
                    if (positionNumber <= 0 || positionNumber > SessionWorkLoader.MAX_WORK_COUNT)
                    {
                        Trace.TraceError("в запросе для получения творческой работы указан неверный номер позиции");
                        context.Response.StatusCode = 403;
                        return;
                    }

                    var data = Encoding.UTF8.GetBytes(HttpContext.Current.Request.Form[DATA_KEY]);
                    Rating rating;

                    using (var ms = new MemoryStream())
                    {
                        ms.Write(data, 0, data.Length);
                        ms.Position = 0;
                        var ser = new DataContractJsonSerializer(typeof(Rating));
                        rating = (Rating)ser.ReadObject(ms);
                    }
                    // An empty violation list becomes a one-element array holding 0, which is the
                    // form WorkParam.Evaluate takes as "no violations".
                    if (rating.Delicts.Length == 0)
                        rating.Delicts = new int[1];
                    // The rating is serialized again and written at this position, replacing any
                    // earlier rating there, and SaveSession then persists the session.
                    studySession.SetState(positionNumber, Encoding.UTF8.GetBytes(serialize(rating)));
                    Controller.Services.GetService<IStudySessionLoader>().SaveSession(studySession);
                }
                else context.Response.StatusCode = 400;
            }
            catch (NoWorkException)
            {
                // The error JSON is sent with the default status code, so the client has to read
                // the body to see the failure.
                context.Response.Write("{\"status\":\"error\", \"text\":\"Не найдены работы для оценивания.\"}");
            }
        }
    }
}
