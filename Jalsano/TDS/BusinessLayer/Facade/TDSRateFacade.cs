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
            return Map.List<TDSRate>(Db.Table("SELECT bglcodeid, bglcode, sectionid FROM bglcode WHERE formtype = @f ORDER BY bglcode", "@f", formID));
        }

        public TaxSections GetSectionNameCBI(int bglCodeID) { throw new NotImplementedException(); }

        public TaxSections GetSectionNameFENNORIX(int bglCodeID) { throw new NotImplementedException(); }
    }
}
