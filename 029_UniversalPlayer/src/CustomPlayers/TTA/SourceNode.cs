/*
 * Holds a SCORM node row alongside tree links, a test flag, a decimal result and a menu item, so a
 * node tree can be built and then shown in the menu. The three constructors make a fresh node with
 * a new id, wrap a storage row, or copy another node without its children.
 */
using System;
using System.Collections.Generic;
using Campus.Catalog.Converter.Scorm;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TTA
{
    /// <summary>
    /// Содержит информацию о ноде в формате MenuItems и в формате Scorm
    /// </summary>
    public class SourceNode
    {
        public SourceNode()
        {
            // A fresh node has no Source row and no parent.
            NodeID = Guid.NewGuid();
            ChildNodes = new List<SourceNode>();
        }

        public SourceNode(NorlavexScormData.NodeRow nodeRow)
        {
            Source = nodeRow;
            ChildNodes = new List<SourceNode>();
            NodeID = new Guid(nodeRow.NodeID);
            // Without a parent id in the row, ParentNodeID stays null.
            if (!nodeRow.IsParentNodeIDNull())
            {
                ParentNodeID = new Guid(nodeRow.ParentNodeID);
            }
        }

        public NorlavexScormData.NodeRow Source { get; set; }

        /// <summary>
        /// The copy shares the same Source row and ids but starts with an empty child list, so
        /// children must be attached again.
        /// </summary>
        public SourceNode(SourceNode nodeRow)
        {
            Source = nodeRow.Source;
            ChildNodes = new List<SourceNode>();
            NodeID = nodeRow.NodeID;
            ParentNodeID = nodeRow.ParentNodeID;
        }

        /// <summary>
        /// Если null, то NodeID страницы
        /// </summary>
        public Guid? ParentNodeID { get; set; }

        public Guid NodeID { get; set; }

        public List<SourceNode> ChildNodes { get; set; }

        public bool IsInTest { get; set; }

        /// <summary>
        /// Результат
        /// </summary>
        public decimal Result { get; set; }

        public IMenuItem MenuNode { get; set; }
    }
}
