/*
 * Contracts between hosting pages and learning views: ILearningProductControl is what
 * ccBaseLearningPlayerControl implements to receive a player and a controller, and
 * ISelectProductView describes a product selection view that exposes the chosen product and
 * session and raises an event when either is chosen.
 */
using System;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Common.Data;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;

namespace Campus.Learning.Web.Controls
{
    public interface ILearningProductControl
    {
        ILearningProductPlayer player { get; set; }
        IController Controller { get; set; }
    }

    public interface ISelectProductView
    {
        TController Controller
        {
            get;
            set;
        }

        IStudyContract StudyContract
        {
            get;
            set;
        }

        ITrainingProduct SelectedProduct
        {
            get;
            set;
        }

        IPersonalLesson PersonalLesson
        {
            get;
        }

        event EventHandler onProductSelected;

        event EventHandler onSessionSelected;

        Guid SelectedSessionID
        {
            get;
        }
    }
}
