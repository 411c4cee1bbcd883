/*
 * Returns the current student's photo bytes from the session's study contract. It redirects to the
 * placeholder "images/noPhoto.gif" when there is no contract, no stored photo, or any exception
 * while reading it.
 */
using System;
using Campus.Learning.Web;


    public class getUserPhoto : BasePage<Presenter<getUserPhoto>>, IPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (SessionData.CurrentStudyContract == null)
            {
                Response.Redirect("images/noPhoto.gif");
            }
            try
            {
                if (!SessionData.CurrentStudyContract.Student.IsStdPhotoNull())
                {
                    Response.BinaryWrite(SessionData.CurrentStudyContract.Student.StdPhoto);
                }
                else
                {
                    Response.Redirect("images/noPhoto.gif");
                }
            }
            catch (Exception)
            {
                Response.Redirect("images/noPhoto.gif");
            }
        }
        /// <summary>
        /// Errors produce no output on this page; the placeholder redirect is its only failure
        /// response.
        /// </summary>
        public override void AddErrorMessage(string Message)
        {
        }

        /// <summary>
        /// The explicit IPage implementation is also empty, so calls through the interface likewise
        /// write nothing.
        /// </summary>
        void IPage.AddErrorMessage(string Message)
        {
        }
    }
