/*
 * Base class for product-selection web controls. It stores the controller and the study contract
 * that subclasses read. It leaves the selected product and personal lesson for subclasses to
 * supply. It raises two events: subclasses call _onProductSelected to report a chosen product, and
 * _onSessionSelected to report a chosen session ID.
 */
namespace Campus.Learning.Web.Controls
{
    using System;
    using System.Web.UI.WebControls;
    using Campus.Learning.Common;
    using Campus.Learning.Common.Data;
    using Campus.Catalog.Converter.Common.Data;
    using System.Web.UI;

    /// <summary>
    /// ccBaseSelectProduct - это базовый тип для ccSelectProduct (выбор продуктов)
    /// </summary>
    public abstract class ccBaseSelectProduct : WebControl, ISelectProductView
    {
        /// <summary>
        /// Raised through _onProductSelected once a subclass has a selected product; handlers then
        /// read SelectedProduct.
        /// </summary>
        public event EventHandler onProductSelected;

        protected void _onProductSelected()
        {
            // Handlers receive null event arguments, and nothing happens when no handler is
            // attached.
            if (onProductSelected != null)
                onProductSelected(this, null);
        }

        private TController _Controller;
        public virtual TController Controller
        {
            get { return _Controller; }
            set { _Controller = value; }
        }

        private IStudyContract _StudyContract;
        public virtual IStudyContract StudyContract
        {
            get { return _StudyContract; }
            set { _StudyContract = value; }
        }

        public abstract ITrainingProduct SelectedProduct
        {
            get;
            set;
        }

        public abstract IPersonalLesson PersonalLesson
        {
            get;
        }

        public event EventHandler onSessionSelected;

        /// <summary>
        /// Has no setter, so _onSessionSelected is the only place this value changes.
        /// </summary>
        private Guid selectedSessionID;
        public Guid SelectedSessionID
        {
            get { return selectedSessionID; }            
        }

        protected void _onSessionSelected(Guid id) {
            // The ID is stored before the event fires, so a handler reading SelectedSessionID
            // already sees the new value.
            selectedSessionID = id;
            if (onSessionSelected != null)
                onSessionSelected(this, null);
        }
    }
}
