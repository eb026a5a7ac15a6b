/*
 * Holds the date-parameter helper shared by the search queries, along with the lookup lists for
 * tax sections, countries and remittances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class DeductionFacade
    {
        /// <summary>A date parameter: the default date means none (NULL).</summary>
        internal static object Date(DateTime date)
        {
            // The cast lets both branches share the type object. A null then goes to the database
            // as NULL, which the queries' ::date IS NULL tests read as no filter.
            return date == Common.DefaultDate ? (object)null : date;
        }

        public List<TaxSections> GetTaxSections(int branchID, int formType, int quarter)
        {
            return Map.List<TaxSections>(Db.Table("SELECT sectionid, sectionname, shortdesc, taxname, description FROM taxsection WHERE formtype = @f ORDER BY sectionname",
                "@f", formType));
        }

        public DataTable GetCountries()
        {
            return Db.Table("SELECT countryname, countrycode FROM country ORDER BY countryname");
        }

        public DataTable GetRemittances()
        {
            return Db.Table("SELECT particulars, id FROM remittance ORDER BY id");
        }
    }
}
