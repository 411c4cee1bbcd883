/*
 * Contract for a page that exposes a set of version strings as readable and writable text
 * properties.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.Common;
using Campus.Learning.Web;

public interface BelroNoVersionPage : IPage
{
    String BelroNoVersion { get; set; }
    String dbProgressRegisterVersion { get; set; }
    String dbCatalogVersion { get; set; }
    String dbBELRONOResultVersion { get; set; }
}
