/*
 * Resolves the URL of a node's video file from CDN settings and the learner's attribute, and
 * otherwise acts as a question that scores nothing. GetNodeData maps each numeric user type listed
 * in the settings to a CDN root and keeps the first root with no types as the fallback. It also
 * caches the learner's attribute in the session, so the database is queried at most once per
 * session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ServiceModel.Dispatcher;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common.CDN;

namespace Campus.Learning.UniversalPlayer.Nodes.DummyQuestion
{
	public class TFlashVideoController : TBaseQuestionController
	{
		public TFlashVideoController(IMenuItem menuItem, Bussines.TUniversalDataProvider dataProvider, Campus.Learning.UniversalPlayer.Data.NorlavexUniversal dsUniversal, Campus.Catalog.Converter.Scorm.Data.NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
			: base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
		{
		}

		public override void Prepare()
		{			
		}

		public override object GetNodeData()
		{
		    var cdnSection = _player.Controller.Services.GetService<BaseEngine.Utils.Settings.IConfigSettings>().GetSection<CDNSection>("CDNSection");
		    if (cdnSection == null || cdnSection.cdnSetting == null)
		       throw new Exception("Отсутствуют настройки секции CDNSection в web.config");

		    // The first mapping wins: with settings ("1,2" → A), ("" → B) and ("2" → C), types 1
		    // and 2 both map to A and the fallback root is B.
		    Dictionary<int, string> rootUserTypePath = new Dictionary<int, string>();
		    string rootPath = "";
		    foreach (var cdnSetting in cdnSection.cdnSetting)
		    {
		        if (string.IsNullOrEmpty(rootPath) && string.IsNullOrEmpty(cdnSetting.UserTypeID))
		            rootPath = cdnSetting.CDNPath;

		        if (!string.IsNullOrEmpty(cdnSetting.UserTypeID))
		        {
		            cdnSetting.UserTypeID.Split(',').ToList().ForEach(x =>
		            {
		                int userType = Int32.Parse(x);
		                if (!rootUserTypePath.ContainsKey(userType))
		                    rootUserTypePath.Add(userType, cdnSetting.CDNPath);
		            });
		        }
		    }

		    // When the lookup yields null or DBNull, -1000 is stored instead, so the session key
		    // is still set and later calls skip the query.
		    object userTypeID = HttpContext.Current.Session["StdAttributeID"];
		    if (userTypeID == null)
		    {
		        userTypeID = _player.Controller.Services.GetService<BaseEngine.DataAccess.IDbManager>()["ContingentC"].ExecuteScalar(string.Format("exec pr_GetStdAttribute {0}", _player.StudySession.StudyContractID));
		        if (userTypeID == null || userTypeID is DBNull)
		            userTypeID = -1000;

		        HttpContext.Current.Session["StdAttributeID"] = userTypeID;
		    }

		    // The URL is root/TPID/FileName, where FileName comes from the AdditionalFile row
		    // keyed by the node ID.
		    if (userTypeID != null && rootUserTypePath.ContainsKey((int) userTypeID))
		        return rootUserTypePath[(int) userTypeID] + "/" + _player.StudySession.TPID + "/" + _dsScormData.Tables["AdditionalFile"].Rows.Find(_menuItem.NodeID)["FileName"];
		    return rootPath + "/" + _player.StudySession.TPID + "/" + _dsScormData.Tables["AdditionalFile"].Rows.Find(_menuItem.NodeID)["FileName"];
		}
		
		public override void SetUserAnswer( object userAnswer )
		{			
		}		

		/// <summary>
		/// Video nodes carry no score, so all three scoring methods return 0.
		/// </summary>
		public override decimal GetMaxResult()
		{
			return 0;
		}

		public override decimal GetUserResult()
		{
			return 0;
		}

		public override decimal CheckQuestion(object userAnswer)
		{
			return 0;
		}
	}
}
