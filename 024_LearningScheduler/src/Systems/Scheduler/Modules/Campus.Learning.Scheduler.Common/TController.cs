/*
 * Builds the scheduler controller by registering the schedule and report manager services, adding
 * two typed datasets under fixed keys, and then storing the base path and running a configurator.
 */
using System.Collections.Generic;

using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.Configurators;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Scheduler.Common.Services;

namespace Campus.Learning.Scheduler.Common
{
	public class TController : Campus.Learning.Common.TController
	{
		public TController(string path)
			: base()
		{
			InizializeServices(path);

			NorlavexBELRONOResult dsResult = new NorlavexBELRONOResult();
			dsResult.DataSetName = "dbBELRONOResult";
			// The StudySession table in the result dataset loses its TutorID column before the
			// dataset is registered.
			dsResult.Tables["StudySession"].Columns.Remove("TutorID");
			this.DataSets.Add("dsBELRONOResult", dsResult);
			NorlavexProgressRegister dsProgressRegister = new NorlavexProgressRegister();
			dsProgressRegister.DataSetName = "dbProgressRegister";
			this.DataSets.Add("dsProgressRegister", dsProgressRegister);

			this.ApplicationBasePath = path;
			// create config manager object
			TLICDbConfigurator configurator = new TLICDbConfigurator(this, null, null, false);
			// configure internal tables
			configurator.Configure();
		}

		private void InizializeServices(string path)
		{
			// Each service is registered under its own type, so it is looked up by that same type.
			this.Services.RegisterService(typeof(TScheduleManager), new TScheduleManager(this));
			this.Services.RegisterService(typeof(TReportManager), new TReportManager(this));
		}

	}
}
