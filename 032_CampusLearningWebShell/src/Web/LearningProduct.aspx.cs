/*
 * Contract for the learning product page: it accepts a product control to place and exposes the
 * application cache.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Campus.Learning.Web;
using Campus.Learning.Web.Controls;
using System.Web.Caching;

public interface ILearningProductPage:IPage
{
    void PlaceLearningProductControl(ILearningProductControl control);
    Cache cashe{get;}
}
