/*
 * Exception recording two template version numbers, one passed as obsolete and one as actual,
 * alongside its message. Both stay settable after construction.
 */
namespace Campus.CheckRequirements.Common
{
	using System;

	public class ObsoleteVersionTemplateException :  Exception
	{
		public int ObsoleteVersion {get; set;}
        public int ActualVersion {get; set;}

		public ObsoleteVersionTemplateException(int obsoleteVersion, int actualVersion, string Message):base(Message)
        {
            this.ObsoleteVersion = obsoleteVersion;
            this.ActualVersion = actualVersion;
		}
	}
}
