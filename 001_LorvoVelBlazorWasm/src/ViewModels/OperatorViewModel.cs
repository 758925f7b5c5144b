/*
 * HasValue treats the operator as filled in when either Nickname or SpousesName is non-empty. The
 * dates, county, township and section fields do not count.
 */
using System;

namespace LorvoVel.BlazorWasm.ViewModels
{
    public class OperatorViewModel
    {
        public string Nickname { get; set; }
        public string SpousesName { get; set; }
        public DateTime? FinancialStatementDate { get; set; }
        public string HomeCounty { get; set; }
        public string HomeTownship { get; set; }
        public int? HomeSection { get; set; }

        public bool HasValue => !string.IsNullOrEmpty(Nickname) || !string.IsNullOrEmpty(SpousesName);
    }
}
