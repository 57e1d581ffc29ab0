/*
 * Tests the three BPJS execution methods against database rows kept under one landscape per test.
 * Each test clears its landscape with Db.Reset, then inserts the employee, wage type
 * configuration, office, UMP and scheme rows. It runs one method through Db.Execute, which opens
 * the period into the shared PayrollDataCache before building variablePayroll. Results are
 * compared as Db.Show strings of "Code Number Rate Amount" sorted by code, where Number is the
 * scheme percentage over 100 and Amount is Rate times Number rounded to a whole number. Db.Run is
 * a full December 2015 and Db.Hired a hire on the 16th, working 12 of 23 days.
 */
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
    /// <summary>
    /// Tests of one xUnit collection never run in parallel. Every test here rewrites the
    /// process-wide PayrollDataCache through Open, and the last one nulls entries in it.
    /// </summary>
    [Collection("PayrollDataCache")]
    public class BpjsTests
    {
        private static readonly BPJSPayrollExecution Bpjs = new BPJSPayrollExecution();

        /// <summary>E1, whose office JKT01 has the UMP 3,100,000, and one scheme row of the given type and codes.</summary>
        private static void Scheme(string landscape, string type, string code, decimal employer, decimal? employee, string maxValue)
        {
            // Must match Db.Employee's employee_office JKT01 for the UMP_JKT minimum of 3,100,000
            // to apply.
            Db.Insert("base_cust_ref_emp_office", new { landscape, emp_area = "JKT", emp_subarea = "JKT01", ump_code = "UMP_JKT" });
            Db.Insert("base_cust_ref_ump", new { landscape, ump_code = "UMP_JKT", ump_amount = "3100000" });
            // A null maxValue leaves both max columns null, so that row has no cap. min_type is
            // UMP in every row made here, which floors the base at the office's UMP.
            Db.Insert("base_cust_ref_jamsostek_pension", new { landscape, type, code, base_wt = "1000",
                employer_wt = code + "_ER", employee_wt = code + "_EE", employer_percentage = employer, employee_percentage = employee,
                max_type = maxValue == null ? null : "FIXED", max_value = maxValue, min_type = "UMP" });
        }

        [Fact]
        public void HealthCapsEachSchemeRowAtItsOwnFixedMaximumOnly()
        {
            const string L = "T_BPJS_KES";
            Db.Reset(L);
            Db.Employee(L, "KES_ER", "KES_EE", "KES2_ER", "KES2_EE");
            Scheme(L, "KES", "KES", 4m, 1m, "8000000");
            // A second row on the same base wage type, without a fixed maximum.
            Db.Insert("base_cust_ref_jamsostek_pension", new { landscape = L, type = "KES", code = "KES2", base_wt = "1000",
                employer_wt = "KES2_ER", employee_wt = "KES2_EE", employer_percentage = 4m, employee_percentage = 1m, min_type = "UMP" });

            var result = Db.Execute(L, Db.Run(12000000), Bpjs.GenerateWT_BPJS);

            // KES is capped, so 12,000,000 becomes 8,000,000: KES_EE = 8,000,000 × 0.01 = 80,000
            // and KES_ER = 320,000. KES2 has no maximum and keeps 12,000,000 (120,000 and
            // 480,000), so one row's cap does not reach another row on the same base wage type.
            Assert.Equal("KES_EE 0.01 8000000 80000 | KES_ER 0.04 8000000 320000 | KES2_EE 0.01 12000000 120000 | KES2_ER 0.04 12000000 480000",
                Db.Show(result));
        }

        [Fact]
        public void PensionIsCappedAtTheFixedMaximum()
        {
            const string L = "T_BPJS_PEN";
            Db.Reset(L);
            Db.Employee(L, "JP_ER");
            // Its own configuration with prorate1 N, in place of the Y that Db.Employee gives, is
            // what keeps JP_EE unprorated on a hire.
            Db.Insert("hr_cu0300", new { landscape = L, code = "JP_EE", description = "WT JP_EE", valuation = "D", prorate1 = "N" });
            Scheme(L, "PEN", "JP", 2m, 1m, "7703500");

            var result = Db.Execute(L, Db.Run(12000000), Bpjs.GenerateWT_BPJSPen);

            // The full period gives 7,703,500 × 0.01 = 77,035 and × 0.02 = 154,070. On the hire,
            // JP_ER is 12,000,000 × 12/23 = 6,260,870, under the cap, so 125,217. Capping before
            // prorating would give 4,019,217, so proration works on the uncapped wage.
            Assert.Equal("JP_EE 0.01 7703500 77035 | JP_ER 0.02 7703500 154070", Db.Show(result));
            // On a hire, "Y" is prorated under the cap, and "N" is capped without proration.
            Assert.Equal("JP_EE 0.01 7703500 77035 | JP_ER 0.02 6260870 125217",
                Db.Show(Db.Execute(L, Db.Hired(12000000), Bpjs.GenerateWT_BPJSPen)));
        }

        [Fact]
        public void EmploymentCapsAndFloorsEachSchemeRowByItsOwnMaximumAndMinimumOnly()
        {
            const string L = "T_BPJS_TK";
            Db.Reset(L);
            // JKM_ER is configured so that its absence from the results can only come from the
            // missing base wage type.
            Db.Employee(L, "JP_ER", "JHT_ER", "JHT_EE", "JKM_ER");
            Db.Insert("hr_cu0300", new { landscape = L, code = "JP_EE", description = "WT JP_EE", valuation = "D", prorate1 = "N" });
            Scheme(L, "TK", "JHT", 3.7m, 2m, null);
            Db.Insert("base_cust_ref_jamsostek_pension", new { landscape = L, type = "TK", code = "JP", base_wt = "1000",
                employer_wt = "JP_ER", employee_wt = "JP_EE", employer_percentage = 2m, employee_percentage = 1m,
                max_type = "FIXED", max_value = "9000000", min_type = "FIXED", min_value = "2500000" });
            // A row whose base wage type the employee does not have makes nothing.
            Db.Insert("base_cust_ref_jamsostek_pension", new { landscape = L, type = "TK", code = "JKM", base_wt = "2000",
                employer_wt = "JKM_ER", employer_percentage = 0.3m, min_type = "UMP" });

            // PLINQ picks the rows' order. With JP first, a JHT that took JP's max would be capped
            // at 9,000,000; with JHT first, a JP that took JHT's UMP min would be raised to 3,100,000.
            Assert.Equal("JHT_EE 0.02 12000000 240000 | JHT_ER 0.037 12000000 444000 | JP_EE 0.01 9000000 90000 | JP_ER 0.02 9000000 180000",
                Db.Show(Db.Execute(L, Db.Run(12000000), Bpjs.GenerateWT_BPJSTK)));
            // 2,000,000 is raised to 3,100,000 for JHT by the UMP and to 2,500,000 for JP by the
            // fixed minimum: 3,100,000 × 0.037 = 114,700 and 2,500,000 × 0.01 = 25,000.
            const string floored = "JHT_EE 0.02 3100000 62000 | JHT_ER 0.037 3100000 114700 | JP_EE 0.01 2500000 25000 | JP_ER 0.02 2500000 50000";
            // On the hire, the Y codes first drop to 2,000,000 × 12/23 = 1,043,478 and are then
            // floored, which gives the same strings.
            Assert.Equal(floored, Db.Show(Db.Execute(L, Db.Run(2000000), Bpjs.GenerateWT_BPJSTK)));
            // On a hire the floors hold for the prorated "Y" and for the unprorated "N" (JP_EE) alike.
            Assert.Equal(floored, Db.Show(Db.Execute(L, Db.Hired(2000000), Bpjs.GenerateWT_BPJSTK)));
        }

        [Fact]
        public void TheMinimumIsTheUmpOfTheEmployeesOfficeOrAFixedValue()
        {
            const string L = "T_BPJS_UMP";
            Db.Reset(L);
            Db.Employee(L, "KES_ER", "KES_EE", "KES2_ER", "KES2_EE");
            Scheme(L, "KES", "KES", 4m, 1m, "8000000");
            // A second office with a lower UMP of 1,000,000. E1 sits in JKT01, so a floor of
            // 3,100,000 rather than 1,000,000 shows the UMP follows the employee's office.
            Db.Insert("base_cust_ref_emp_office", new { landscape = L, emp_area = "JKT", emp_subarea = "BDG01", ump_code = "UMP_BDG" });
            Db.Insert("base_cust_ref_ump", new { landscape = L, ump_code = "UMP_BDG", ump_amount = "1000000" });
            Db.Insert("base_cust_ref_jamsostek_pension", new { landscape = L, type = "KES", code = "KES2", base_wt = "1000",
                employer_wt = "KES2_ER", employee_wt = "KES2_EE", employer_percentage = 4m, employee_percentage = 1m,
                max_type = "FIXED", max_value = "8000000", min_type = "FIXED", min_value = "2500000" });

            var result = Db.Execute(L, Db.Run(2000000), Bpjs.GenerateWT_BPJS);

            // KES floors 2,000,000 to 3,100,000, giving 31,000 and 124,000. KES2 floors it to its
            // fixed 2,500,000, giving 25,000 and 100,000.
            Assert.Equal("KES_EE 0.01 3100000 31000 | KES_ER 0.04 3100000 124000 | KES2_EE 0.01 2500000 25000 | KES2_ER 0.04 2500000 100000",
                Db.Show(result));
        }

        [Fact]
        public void AHireProratesTheWageTypesFlaggedYByWorkingDays()
        {
            const string L = "T_BPJS_HIRE";
            Db.Reset(L);
            Db.Employee(L, "KES_ER");
            Db.Insert("hr_cu0300", new { landscape = L, code = "KES_EE", description = "WT KES_EE", valuation = "D", prorate1 = "N" });
            // This row has no min_type, so no floor acts on the prorated value.
            Db.Insert("base_cust_ref_jamsostek_pension", new { landscape = L, type = "KES", code = "KES", base_wt = "1000",
                employer_wt = "KES_ER", employee_wt = "KES_EE", employer_percentage = 4m, employee_percentage = 1m,
                max_type = "FIXED", max_value = "8000000" });

            // With 10,000,000 below, KES_ER is 10,000,000 × 12/23 = 5,217,391, or 208,696 at 4%.
            // Capping first would give 4,173,913, so the cap acts only after proration.
            var result = Db.Execute(L, Db.Hired(6000000), Bpjs.GenerateWT_BPJS);

            // KES_ER is 6,000,000 × 12/23 = 3,130,435, and × 0.04 = 125,217. KES_EE keeps
            // 6,000,000, under the 8,000,000 cap, giving 60,000.
            Assert.Equal("KES_EE 0.01 6000000 60000 | KES_ER 0.04 3130435 125217", Db.Show(result));
            // The prorated wage type starts at Db.Hired's startActiveAssignment, the hire date,
            // not at the period start 20151201.
            Assert.Equal("20151216", result.Single(w => w.Code == "KES_ER").StartDate);
            // "N" is still capped, next to a prorated "Y".
            Assert.Equal("KES_EE 0.01 8000000 80000 | KES_ER 0.04 5217391 208696",
                Db.Show(Db.Execute(L, Db.Hired(10000000), Bpjs.GenerateWT_BPJS)));
        }

        [Fact]
        public void AMissingVariableIsLoggedAndNoWTGeneratedIsWritten()
        {
            const string L = "T_MISSING";
            Db.Reset(L);
            Db.Employee(L);
            ZentaRaEntities ents = new ZentaRaEntities();
            // Open comes first and fills the cache, and the three entries are nulled after it, so
            // a null value, not only an absent key, counts as missing.
            PayrollHost.Open(ents, L, "201512", new List<string> { "E1" });
            foreach (string key in new[] { "bracketTimeOvertime", "parameterOvertimeDuration", "refUMP" })
                PayrollDataCache.Instance.CustomVariable[key] = null;

            var custom = new CustomPayrollExecution();
            // Pairs each execution with the variable its log message must name; all three BPJS
            // methods report refUMP.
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
                // Built by hand instead of through Db.Execute, which would call Open again and
                // refill the nulled entries, and whose read of WTGenerated would throw when that
                // key is missing.
                Dictionary<string, object> variablePayroll = PayrollHost.VariablePayroll(ents, L, Db.Run(12000000));
                // Cleared so that the Contains check sees only this method's events.
                Db.Log.Clear();
                run(ref variablePayroll);
                Assert.False(variablePayroll.ContainsKey("WTGenerated"));
                Assert.Contains(Db.Log.GetEvents(), e => e.RenderedMessage == "variable " + variable + " does not exist.");
            }
        }
    }
}
