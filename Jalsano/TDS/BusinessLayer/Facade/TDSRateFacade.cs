/*
 * Looks up the BGL codes for a form and the tax section behind one BGL code. The two
 * GetSectionName methods share one query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class TDSRateFacade
    {
        public List<TDSRate> GetBGLCodeFENNORIX(int formID)
        {
            // formID is matched against the formtype column, and the rows are ordered by the code
            // text.
            return Map.List<TDSRate>(Db.Table("SELECT bglcodeid, bglcode, sectionid FROM bglcode WHERE formtype = @f ORDER BY bglcode", "@f", formID));
        }

        /// <summary>The section of the BGL code, with the BGL code's description (an empty one when there is no such code).</summary>
        public TaxSections GetSectionNameCBI(int bglCodeID)
        {
            return GetSectionOfBGLCode(bglCodeID);
        }

        public TaxSections GetSectionNameFENNORIX(int bglCodeID)
        {
            return GetSectionOfBGLCode(bglCodeID);
        }

        private static TaxSections GetSectionOfBGLCode(int bglCodeID)
        {
            // The join is inner, so a BGL code whose section row is missing also gives the empty
            // object rather than null.
            return Map.First<TaxSections>(Db.Table(@"SELECT t.sectionid, t.sectionname, t.shortdesc, t.taxname, b.description
                FROM bglcode b JOIN taxsection t ON t.sectionid = b.sectionid WHERE b.bglcodeid = @id", "@id", bglCodeID)) ?? new TaxSections();
        }
    }
}
