/*
 * Tests for the two overtime wage-type generators on CustomPayrollExecution. Each test resets its
 * own landscape, registers the wage types it expects and inserts rules into hr_cu_prod_0001
 * (bracket-time rules) or hr_cu_prod_0002 (duration rules). It then runs one generator over a set
 * of overtime entries and compares the formatted result with an expected string.
 */
using SoldeVex.ZentaRa.Extended.PY.BusinessComponent;
using Xunit;

namespace ZentaRa.Tests
{
    /// <summary>
    /// Test classes in the same xUnit collection run one at a time rather than in parallel.
    /// </summary>
    [Collection("PayrollDataCache")]
    public class OvertimeTests
    {
        /// <summary>
        /// One instance serves every test, and its generator methods are passed to Db.Execute as
        /// delegates.
        /// </summary>
        private static readonly CustomPayrollExecution Custom = new CustomPayrollExecution();

        [Fact]
        public void BracketTimeOvertimeCountsEachOvertimeEndingAfterTheBracketStart()
        {
            const string L = "T_BRACKET";
            Db.Reset(L);
            Db.Employee(L, "OT_A", "OT_NOV");
            Db.Insert("hr_cu_prod_0001", new { seq = "1", overtime_type = "A", time_start = "1900", wt_generated = "OT_A" }, Db.AnyEmployeeRule(L));
            Db.Insert("hr_cu_prod_0001", new { seq = "2", overtime_type = "A", time_start = "1900", wt_generated = "OT_NOV", end_date = "20151130" },
                Db.AnyEmployeeRule(L));

            // Both overtimes end after the 1900 bracket start (2030 and 2100), so OT_A expects 2.
            // OT_NOV is not produced because its rule ends 20151130, before the December 2015 span
            // asserted below.
            var result = Db.Execute(L, Db.Run(0, Db.Overtime("A", "1700", "2030"), Db.Overtime("A", "1800", "2100")),
                Custom.GenerateWTBracketTimeOvertime);

            Assert.Equal("OT_A 2 0 0", Db.Show(result));
            Assert.Equal(("WT OT_A", "20151201", "20151231"), (result[0].Description, result[0].StartDate, result[0].EndDate));
            // A rule that ends on the last day of a 30-day month holds for all of that month.
            var november = Db.Run(0, Db.Overtime("A", "1700", "2030"));
            // Moving the pay period to November brings OT_NOV's rule into range, so each wage type
            // gets the one overtime.
            november.periodPay = "201511";
            Assert.Equal("OT_A 1 0 0 | OT_NOV 1 0 0", Db.Show(Db.Execute(L, november, Custom.GenerateWTBracketTimeOvertime)));
        }

        [Fact]
        public void DurationOfOvertimeAddsAUnitForEachRepeatableDurationPastTheMinimum()
        {
            const string L = "T_DURATION";
            Db.Reset(L);
            Db.Employee(L, "OT_DUR");
            // Rows must end on a month's last day (28 February here), which the test relies on to
            // show the rule still covers the whole month.
            Db.Insert("hr_cu_prod_0002", new { overtime_type = "A", minimal_duration = 2m, repeatable = 1, repeatable_duration = 1.5m,
                wt_generated = "OT_DUR" }, new { end_date = "20150228" }, Db.AnyEmployeeRule(L));

            // The rule ends on the last day of February, and holds for all of February.
            var february = Db.Run(0, Db.Overtime("A", "1800", "2330"));
            february.periodPay = "201502";
            var result = Db.Execute(L, february, Custom.GenerateWTDurationOfOvertime);

            // Worked numbers: 1800 to 2330 is 5.5 hours. The 2-hour minimum earns 1 unit, and the
            // remaining 3.5 hours hold two full 1.5-hour repeats, giving 1 + 2 = 3.
            Assert.Equal("OT_DUR 3 0 0", Db.Show(result));
        }

        [Fact]
        public void RulesMatchTheEmployeeExactlyOrByWildcardAndTheGradeWithinTheirRange()
        {
            const string L = "T_FILTER";
            Db.Reset(L);
            var rules = new object[]
            {
                new { wt_generated = "F_WILD" },
                new { wt_generated = "F_EXACT", emp_status = "1", emp_subtype = "P", emp_type = "T", pay_area = "PA1", pay_class = "PC1", pay_type = "PI1" },
                new { wt_generated = "F_STATUS", emp_status = "2" },
                new { wt_generated = "F_CLASS", pay_class = "PC2" },
                new { wt_generated = "F_RANGE", pay_grade_min = "01", pay_grade_max = "09" },
                new { wt_generated = "F_EDGE", pay_grade_min = "05", pay_grade_max = "05" },
                new { wt_generated = "F_BELOW", pay_grade_min = "06" },
                new { wt_generated = "F_ABOVE", pay_grade_max = "04" },
            };
            // Each rule's filter columns go into both tables with otherwise matching settings, so
            // both generators must filter employees the same way.
            foreach (object rule in rules)
            {
                Db.Insert("hr_cu_prod_0001", rule, new { seq = "1", overtime_type = "A", time_start = "0000" }, Db.AnyEmployeeRule(L));
                Db.Insert("hr_cu_prod_0002", rule, new { overtime_type = "A", minimal_duration = 0m, repeatable = 0 }, Db.AnyEmployeeRule(L));
            }
            Db.Employee(L, "F_WILD", "F_EXACT", "F_STATUS", "F_CLASS", "F_RANGE", "F_EDGE", "F_BELOW", "F_ABOVE");
            var employee = Db.Run(0, Db.Overtime("A", "1700", "1800"));

            // F_EDGE matches while F_BELOW (min 06) and F_ABOVE (max 04) do not, so grade bounds
            // are inclusive. F_STATUS and F_CLASS fail because their single set column differs
            // from the employee's values.
            const string matched = "F_EDGE 1 0 0 | F_EXACT 1 0 0 | F_RANGE 1 0 0 | F_WILD 1 0 0";
            Assert.Equal(matched, Db.Show(Db.Execute(L, employee, Custom.GenerateWTBracketTimeOvertime)));
            Assert.Equal(matched, Db.Show(Db.Execute(L, employee, Custom.GenerateWTDurationOfOvertime)));
        }

        [Fact]
        public void BracketTypeAStartsAtTheOvertimeEndAndTypeBAtItsStart()
        {
            const string L = "T_BRACKET_AB";
            Db.Reset(L);
            Db.Employee(L, "OT_A", "OT_B", "OT_BAD");
            Db.Insert("hr_cu_prod_0001", new { seq = "1", overtime_type = "A", time_start = "1900", wt_generated = "OT_A" }, Db.AnyEmployeeRule(L));
            Db.Insert("hr_cu_prod_0001", new { seq = "2", overtime_type = "B", time_end = "0700", wt_generated = "OT_B" }, Db.AnyEmployeeRule(L));
            // A bracket time that is not 4 digits is logged and makes nothing.
            Db.Insert("hr_cu_prod_0001", new { seq = "3", overtime_type = "A", time_start = "190", wt_generated = "OT_BAD" }, Db.AnyEmployeeRule(L));

            // 2100 to 0130 of the next day ends after the bracket start 1900.
            var result = Db.Execute(L, Db.Run(0,
                Db.Overtime("A", "1700", "1900"), Db.Overtime("A", "1700", "1859"), Db.Overtime("A", "2100", "0130", "1"),
                Db.Overtime("B", "0700", "0900"), Db.Overtime("B", "0701", "2000")), Custom.GenerateWTBracketTimeOvertime);

            // OT_A counts 1700-1900 (ending exactly at the start) and 2100-0130 of the next day,
            // but not 1700-1859. OT_B counts 0700-0900, which starts at its 0700 bracket end, but
            // not 0701-2000. OT_BAD produces nothing.
            Assert.Equal("OT_A 2 0 0 | OT_B 1 0 0", Db.Show(result));
        }

        [Fact]
        public void DurationNeedsTheMinimumCountsRepeatsOnlyForRepeatableRulesAndCrossesMidnightByTheFlag()
        {
            const string L = "T_DURATION_RULES";
            Db.Reset(L);
            Db.Employee(L, "D_REP", "D_ONE", "D_NOMIN");
            Db.Insert("hr_cu_prod_0002", new { overtime_type = "A", minimal_duration = 2m, repeatable = 1, repeatable_duration = 1m, wt_generated = "D_REP" }, Db.AnyEmployeeRule(L));
            Db.Insert("hr_cu_prod_0002", new { overtime_type = "A", minimal_duration = 2m, repeatable = 0, repeatable_duration = 1m, wt_generated = "D_ONE" }, Db.AnyEmployeeRule(L));
            // D_NOMIN sets no minimal_duration, and the assertion below expects it to produce
            // nothing.
            Db.Insert("hr_cu_prod_0002", new { overtime_type = "A", repeatable = 1, repeatable_duration = 1m, wt_generated = "D_NOMIN" }, Db.AnyEmployeeRule(L));

            // 2200 to 0130 of the next day is 3.5 hours; 1800 to 1930 is 1.5 hours, under the minimum.
            var result = Db.Execute(L, Db.Run(0, Db.Overtime("A", "2200", "0130", "1"), Db.Overtime("A", "1800", "1930")),
                Custom.GenerateWTDurationOfOvertime);

            // Only the 3.5-hour overtime passes the 2-hour minimum. D_REP earns 1 plus one full
            // extra hour from the 1.5 hours left, giving 2. D_ONE is not repeatable and stays at
            // 1.
            Assert.Equal("D_ONE 1 0 0 | D_REP 2 0 0", Db.Show(result));
        }
    }
}
