using System;
using System.Collections;
using System.Xml;

using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
    /// <summary>
    /// TRequirementNumPoints;
    /// </summary>
    public class TRequirementNumPoints : TRequirementEmpty
    {
        /// <summary>
        /// DocPart: TDocPart;
        /// </summary>
        protected TDocPart DocPart;
        /// <summary>
        /// NS: TNamespaceSupport;
        /// </summary>
        protected XmlNamespaceManager Manager;
        /// <summary>
        /// Count: integer;
        /// </summary>
        protected int Count;
        /// <summary>
        /// Buff: array of TList;
        /// </summary>
        private ArrayList [] Buff;
        /// <summary>
        /// Init(DocPart: IDocPart; BuffCount: integer);
        /// </summary>
        protected void Init(IDocPart iDocPart, int BuffCount)
        {
            // Resets Count and the column buffers, so Init must run at the start of every Validate
            // before CheckBuff is called.
            DocPart = iDocPart as TDocPart;
            Manager = TRootDocPart.CreateManager(DocPart.Node.OwnerDocument);
            Count = 0;
            CreateBuff(BuffCount);
        }
        /// <summary>
        /// CheckBuff(List: TList);
        /// </summary>
        protected void CheckBuff(ArrayList List)
        {
            // A row counts only if every cell is new in its column and the row has exactly
            // Buff.Length cells. New values are recorded even when the row does not count. For
            // example, with two columns, rows (1,a) and (2,a) give Count 1: "2" is stored, but the
            // repeated "a" stops the second row from counting.
            bool Dupl = true;
            for (int i = 0; i < Math.Min(Buff.Length, List.Count); i++)
            {
                if (Buff[i].Contains(List[i]))
                    Dupl = false;
                else
                    Buff[i].Add(List[i]);
            }
            // A row with more or fewer cells than there are columns is never counted.
            if (Dupl && Buff.Length == List.Count)
                Count++;
        }
        /// <summary>
        /// GetTCText(ElementTC: TXmlNode);
        /// </summary>
        protected string GetTCText(XmlElement ElementTC)
        {
            return TRootDocPart.GetText(ElementTC).Trim().ToLower();
        }
        /// <summary>
        /// GetTCNumber(ElementTC: TXmlNode);
        /// </summary>
        protected string GetTCNumber(XmlElement ElementTC)
        {
            // Uses the list number from the paragraph's numbering when there is one, and otherwise
            // the lower-cased cell text. This lets automatically numbered and typed numbers
            // compare alike.
            XmlNode ItemID = ElementTC.SelectSingleNode(@"w:p/w:pPr/w:listPr/wx:t", Manager);
            if (ItemID == null) return TRootDocPart.GetText(ElementTC).Trim().ToLower(); else return ItemID.Attributes["wx:val"].InnerText;
        }
        /// <summary>
        /// CreateBuff(BuffCount: integer);
        /// </summary>
        private void CreateBuff(int BuffCount)
        {
            Buff = new ArrayList[BuffCount];
            for (int i = 0; i < BuffCount; i++)
                Buff[i] = new ArrayList();
        }
    };
    /// <summary>
    /// TRequirementGlossaryNumPoints: TRequirementNumPoints;
    /// </summary>
    public class TRequirementGlossaryNumPoints : TRequirementNumPoints
    {
        public override TRequirementResult Validate(IDocPart iDocPart, int Parameter, string ParameterValue)
        {
            Init(iDocPart, 3);
            foreach (XmlElement Element in DocPart.Node.SelectNodes(@"w:tbl", Manager))
            {
                int Row = 0;
                foreach (XmlElement ElementTR in Element.SelectNodes(@"w:tr", Manager))
                    if (Row++ > 0)
                    {
                        ArrayList List = new ArrayList(); int Column = 0;
                        foreach (XmlElement ElementTC in ElementTR.SelectNodes(@"w:tc", Manager))
                            List.Add((Column++ == 0) ? GetTCNumber(ElementTC) : GetTCText(ElementTC));
                        CheckBuff(List);
                    }
            }
            return CreateMinMaxRequirementResult(Count, ParameterValue, "единиц в глоссарии");
        }
    };
    /// <summary>
    /// TRequirementListUsedCitesNumPoints: TRequirementNumPoints;
    /// </summary>
    public class TRequirementListUsedCitesNumPoints : TRequirementNumPoints
    {
        public override TRequirementResult Validate(IDocPart iDocPart, int Parameter, string ParameterValue)
        {
            Init(iDocPart, 2);
            // Unlike the glossary, no header row is skipped here.
            foreach (XmlElement ElementTR in DocPart.Node.SelectNodes(@"w:tbl/w:tr", Manager))
            {
                ArrayList List = new ArrayList(); int Column = 0;
                foreach (XmlElement ElementTC in ElementTR.SelectNodes(@"w:tc", Manager))
                    List.Add((Column++ == 0) ? GetTCNumber(ElementTC) : GetTCText(ElementTC));
                CheckBuff(List);
            }
            return CreateMinMaxRequirementResult(Count, ParameterValue, "единиц в списке использованных источников");
        }
    };
    /// <summary>
    /// TRequirementAppendixNumPoints: TRequirementNumPoints;
    /// </summary>
    public class TRequirementAppendixNumPoints : TRequirementNumPoints
    {
        public override TRequirementResult Validate(IDocPart iDocPart, int Parameter, string ParameterValue)
        {
            Init(iDocPart, 2);
            foreach (XmlElement ElementTR in DocPart.Node.SelectNodes(@"w:tbl/w:tr", Manager))
            {
                ArrayList List = new ArrayList(); int Column = 0;
                foreach (XmlElement ElementTC in ElementTR.SelectNodes(@"w:tc", Manager))
                    try { List.Add((Column++ == 0) ? GetTCNumber(ElementTC) : ElementTC.SelectSingleNode(@"w:p/w:r/w:pict/w:binData", Manager).Attributes["w:name"].InnerText); }
                    catch { };
                CheckBuff(List);
            }
            return CreateMinMaxRequirementResult(Count, ParameterValue, "единиц в приложении");
        }
    };
}
