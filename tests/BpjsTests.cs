using System;
using System.Collections.Generic;
using System.Linq;
using SoldeVex.ZentaRa.Extended.PY.BusinessComponent;
using SoldeVex.ZentaRa.Product.Core.DataComponent;
using SoldeVex.ZentaRa.Product.HR.PY;
using Xunit;
using ZentaRa.Example;

namespace ZentaRa.Tests
{
    [Collection("PayrollDataCache")]
    public class BpjsTests
    {
        private static readonly BPJSPayrollExecution Bpjs = new BPJSPayrollExecution();

        /// <summary>E1, whose office JKT01 has the UMP 3,100,000, and one scheme row of the given type and codes.</summary>
        private static void Scheme(string landscape, string type, string code, decimal employer, decimal? employee, string maxValue)
        {
            Db.Insert("base_cust_ref_emp_office", new { landscape, emp_area = "JKT", emp_subarea = "JKT01", ump_code = "UMP_JKT" });
            Db.Insert("base_cust_ref_ump", new { landscape, ump_code = "UMP_JKT", ump_amount = "3100000" });
            Db.Insert("base_cust_ref_jamsostek_pension", new { landscape, type, code, base_wt = "1000",
                employer_wt = code + "_ER", employee_wt = code + "_EE", employer_percentage = employer, employee_percentage = employee,
                max_type = maxValue == null ? null : "FIXED", max_value = maxValue, min_type = "UMP" });
        }

        [Fact]
        public void HealthIsCappedAtTheFixedMaximum()
        {
            const string L = "T_BPJS_KES";
            Db.Reset(L);
            Db.Employee(L, "KES_ER", "KES_EE");
            Scheme(L, "KES", "KES", 4m, 1m, "8000000");

            var result = Db.Execute(L, Db.Run(12000000), Bpjs.GenerateWT_BPJS);

            Assert.Equal("KES_EE 0.01 8000000 80000 | KES_ER 0.04 8000000 320000", Db.Show(result));
        }

        [Fact]
        public void PensionIsCappedAtTheFixedMaximum()
        {
            const string L = "T_BPJS_PEN";
            Db.Reset(L);
            Db.Employee(L, "JP_ER", "JP_EE");
            Scheme(L, "PEN", "JP", 2m, 1m, "7703500");

            var result = Db.Execute(L, Db.Run(12000000), Bpjs.GenerateWT_BPJSPen);

            Assert.Equal("JP_EE 0.01 7703500 77035 | JP_ER 0.02 7703500 154070", Db.Show(result));
        }

        [Fact]
        public void EmploymentCapsAndFloorsEachSchemeRowByItsOwnMaximumAndMinimumOnly()
        {
            const string L = "T_BPJS_TK";
            Db.Reset(L);
            Db.Employee(L, "JP_ER", "JP_EE", "JHT_ER", "JHT_EE");
            Scheme(L, "TK", "JHT", 3.7m, 2m, null);
            Db.Insert("base_cust_ref_jamsostek_pension", new { landscape = L, type = "TK", code = "JP", base_wt = "1000",
                employer_wt = "JP_ER", employee_wt = "JP_EE", employer_percentage = 2m, employee_percentage = 1m,
                max_type = "FIXED", max_value = "9000000" });

            // PLINQ picks the rows' order. With JP first, a JHT that took JP's max would be capped
            // at 12,000,000; with JHT first, a JP that took JHT's UMP min would be raised at 2,000,000.
            Assert.Equal("JHT_EE 0.02 12000000 240000 | JHT_ER 0.037 12000000 444000 | JP_EE 0.01 9000000 90000 | JP_ER 0.02 9000000 180000",
                Db.Show(Db.Execute(L, Db.Run(12000000), Bpjs.GenerateWT_BPJSTK)));
            Assert.Equal("JHT_EE 0.02 3100000 62000 | JHT_ER 0.037 3100000 114700 | JP_EE 0.01 2000000 20000 | JP_ER 0.02 2000000 40000",
                Db.Show(Db.Execute(L, Db.Run(2000000), Bpjs.GenerateWT_BPJSTK)));
        }

        [Fact]
        public void TheMinimumIsTheUmpOfTheEmployeesOffice()
        {
            const string L = "T_BPJS_UMP";
            Db.Reset(L);
            Db.Employee(L, "KES_ER", "KES_EE");
            Scheme(L, "KES", "KES", 4m, 1m, "8000000");
            Db.Insert("base_cust_ref_emp_office", new { landscape = L, emp_area = "JKT", emp_subarea = "BDG01", ump_code = "UMP_BDG" });
            Db.Insert("base_cust_ref_ump", new { landscape = L, ump_code = "UMP_BDG", ump_amount = "1000000" });

            var result = Db.Execute(L, Db.Run(2000000), Bpjs.GenerateWT_BPJS);

            Assert.Equal("KES_EE 0.01 3100000 31000 | KES_ER 0.04 3100000 124000", Db.Show(result));
        }

        [Fact]
        public void AHireProratesTheWageTypesFlaggedYByWorkingDays()
        {
            const string L = "T_BPJS_HIRE";
            Db.Reset(L);
            Db.Employee(L, "KES_ER");
            Db.Insert("hr_cu0300", new { landscape = L, code = "KES_EE", description = "WT KES_EE", valuation = "D", prorate1 = "N" });
            Db.Insert("base_cust_ref_jamsostek_pension", new { landscape = L, type = "KES", code = "KES", base_wt = "1000",
                employer_wt = "KES_ER", employee_wt = "KES_EE", employer_percentage = 4m, employee_percentage = 1m,
                max_type = "FIXED", max_value = "8000000" });
            EmployeeRun hired = Db.Run(6000000);
            hired.thereHiring = true;
            hired.startActiveAssignment = "20151216";
            // December 2015 has 23 working days; 12 of them from the 16th on.
            hired.personalWorkShedule = Enumerable.Range(1, 31).Select(d => new DateTime(2015, 12, d))
                .Select(d => new PersonalWorkShedule { date = d.ToString("yyyyMMdd"),
                    working_day = d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday }).ToList();

            var result = Db.Execute(L, hired, Bpjs.GenerateWT_BPJS);

            Assert.Equal("KES_EE 0.01 6000000 60000 | KES_ER 0.04 3130435 125217", Db.Show(result));
            Assert.Equal("20151216", result.Single(w => w.Code == "KES_ER").StartDate);
        }

        [Fact]
        public void AMissingVariableIsLoggedAndNoWTGeneratedIsWritten()
        {
            const string L = "T_MISSING";
            Db.Reset(L);
            Db.Employee(L);
            ZentaRaEntities ents = new ZentaRaEntities();
            PayrollHost.Open(ents, L, "201512", new List<string> { "E1" });
            foreach (string key in new[] { "bracketTimeOvertime", "parameterOvertimeDuration", "refUMP" })
                PayrollDataCache.Instance.CustomVariable[key] = null;

            var custom = new CustomPayrollExecution();
            var executions = new (string Variable, PayrollHost.Execution Run)[]
            {
                ("bracketTimeOvertime", custom.GenerateWTBracketTimeOvertime),
                ("parameterOvertimeDuration", custom.GenerateWTDurationOfOvertime),
                ("refUMP", Bpjs.GenerateWT_BPJS),
                ("refUMP", Bpjs.GenerateWT_BPJSPen),
                ("refUMP", Bpjs.GenerateWT_BPJSTK),
            };
            foreach (var (variable, run) in executions)
            {
                Dictionary<string, object> variablePayroll = PayrollHost.VariablePayroll(ents, L, Db.Run(12000000));
                Db.Log.Clear();
                run(ref variablePayroll);
                Assert.False(variablePayroll.ContainsKey("WTGenerated"));
                Assert.Contains(Db.Log.GetEvents(), e => e.RenderedMessage == "variable " + variable + " does not exist.");
            }
        }
    }
}
