/*
 * A presenter for choosing what to study. Load gives the selection view the controller and the
 * current study contract, subscribes to its two selection events, initializes the lesson-enabled
 * checker and then binds the view. Both choices lead to LearningProduct.aspx: an unfinished
 * session opens by session ID, and a product opens by its TPID and personal lesson ID.
 */
using System;
using System.Web;

using Campus.Catalog.Converter.Common.Data;
using Campus.Learning.Web;
using Campus.Learning.Web.Controls;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.LessonEnabledChecker;
using Campus.Learning.Common.TableLoaders;

public class SelectProductPresenter : Presenter<ISelectProductPage>
{
    public override void Init()
    {
    }

    public override void Load()
    {
        ISelectProductView selectProduct = Page.selectProduct;
        selectProduct.Controller = Controller;
        selectProduct.StudyContract = Page.SessionData.CurrentStudyContract;
        


        // The handlers are attached before DataBind, so selections raised by the bound view reach
        // them.
        selectProduct.onProductSelected += new EventHandler(selectProduct_onProductSelected);
        selectProduct.onSessionSelected += new EventHandler(selectProduct_onSessionSelected);

        ILessonEnabledChecker checker = Controller.Services.GetService<ILessonEnabledChecker>();
        checker.Initialize();

        ((System.Web.UI.WebControls.WebControl)selectProduct).DataBind();
    }

    /// <summary>
    /// The sender is the selection view, and its SelectedSessionID fills the sessionid parameter.
    /// </summary>
    void selectProduct_onSessionSelected(object sender, EventArgs e)
    {
        ((System.Web.UI.Page)Page).Response.Redirect("LearningProduct.aspx?sessionid=" + ((ISelectProductView)sender).SelectedSessionID);
    }

    void selectProduct_onProductSelected(object sender, EventArgs e)
    {
        //Выбираем продукт
        IProductChecker productChecker = Controller.Services.GetService<IProductChecker>();
        int TPID = ((ISelectProductView)sender).SelectedProduct.TPID;

        // The view must have a PersonalLesson set, otherwise reading its ID throws.
        var personalLessonID = ((ISelectProductView)sender).PersonalLesson.PersonalLessonID;
        ((System.Web.UI.Page)Page).Response.Redirect("LearningProduct.aspx?TPID=" + TPID + "&PersonalLessonID=" + personalLessonID.ToString());
    }

}
