/*
 * Tracks which study sessions currently use each training product. AddLinkToProduct registers a
 * session under its product. RemoveLinkFromProduct drops a session, and when the last one goes it
 * calls ClearProductData and forgets the product. Both methods lock the shared dictionary, so
 * calls from different requests do not interleave.
 */
using System;
using System.Linq;
using Campus.Catalog.Converter.Common.Data;
using Campus.Learning.Common.Data;
using Campus.Learning.Common;
using System.Collections.Generic;
using System.Web;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Interfaces;

/// <summary>
/// Сводное описание для TProductContentController
/// </summary>
public class TProductContentController
{
    IController Controller;

    public TProductContentController(IController Controller)
    {
        ParamMissedException.CheckParam(Controller, "ctor", "Controller");
        this.Controller = Controller;

    }


    /// <summary>
    /// Products are keyed by their own equality, and each list holds a given session at most once.
    /// </summary>
    Dictionary<ITrainingProduct, List<IStudySession>> ProductBinding = new Dictionary<ITrainingProduct, List<IStudySession>>();

    /// <summary>
    /// Добавляет ссылку из сессии в продукт
    /// </summary>
    public void AddLinkToProduct(ITrainingProduct product, IStudySession StudySession)
    {

        lock (ProductBinding)
        {
            List<IStudySession> lLinks = null;
            if (ProductBinding.ContainsKey(product))
                lLinks = ProductBinding[product];

            if (lLinks == null)
            {
                lLinks = new List<IStudySession>();
                ProductBinding.Add(product, lLinks);
            }

            // Adding the same session twice leaves a single entry.
            if (!lLinks.Contains(StudySession))
            {
                lLinks.Add(StudySession);
            }

            product.Content = product.Content;
        }
    }

    /// <summary>
    /// Удаляет ссылку из сессии в продукт
    /// </summary>
    public void RemoveLinkFromProduct(ITrainingProduct product, IStudySession StudySession)
    {
        lock (ProductBinding)
        {

            List<IStudySession> lLinks = null;
            if (ProductBinding.ContainsKey(product))
                lLinks = ProductBinding[product];

            // Removing a link for an unknown product does nothing.
            if (lLinks == null) return;

            if (lLinks.Contains(StudySession))
                lLinks.Remove(StudySession);

            // With two sessions linked, removing one keeps the entry; removing the second clears
            // the product and deletes its key.
            if (lLinks.Count == 0)
            {
                ClearProductData(product);
                ProductBinding.Remove(product);
            }

        }
    }



    void ClearProductData(ITrainingProduct product)
    {
    }
}
