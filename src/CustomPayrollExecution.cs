/*
 * Turns an employee's overtime records for a monthly pay period into generated wage types. A wage
 * type is counted either by how many records reach a time bracket or by how long each record
 * lasts. Two loader methods read the month's rules from the database into a custom-variable
 * dictionary. The two generator methods read those lists back from
 * PayrollDataCache.Instance.CustomVariable, narrow them to the current employee and match them
 * against the personal overtime records, storing one summed WageType per code. Both generators
 * write the same "WTGenerated" key, so whichever runs last replaces the other's result, and a
 * missing input is logged and leaves that key unwritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SoldeVex.ZentaRa.Product.Core.DataComponent;
using SoldeVex.ZentaRa.Product.HR.PY;
using SoldeVex.ZentaRa.Product.HR.PY.HR_PY;

namespace SoldeVex.ZentaRa.Extended.PY.BusinessComponent
{
    /// <summary>
    /// Keeps no instance state; data moves only through the dictionaries passed by reference and
    /// the cache's CustomVariable.
    /// </summary>
    public class CustomPayrollExecution
    {
        /// <summary>
        /// Logger named after this class; missing inputs are logged as errors and malformed HHmm
        /// parameters as info.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Payroll Calculation (Open) : GetBracketParameterTimeForOvertime
        
        /// <summary>
        /// period must be yyyyMM: the year and month are parsed from its first six characters, so a
        /// shorter or non-numeric value throws. The list stored may be empty and replaces whatever
        /// was under "bracketTimeOvertime".
        /// </summary>
        public void GetBracketParameterTimeForOvertime(ZentaRaEntities ents, string landscape, string period, 
            List<string> empIDList, ref Dictionary<string, object> customVariable) 
        {
            // Days 01 and the month's last day stand for the whole month. Only rules valid from on
            // or before the 1st through on or after the last day are loaded. A rule that starts or
            // ends mid-month is left out.
            string periodAwalDate              = period + "01";    //20151201
            // DaysInMonth accounts for leap years, so period 201602 gives 20160229.
            string periodAkhirDate             = period + DateTime.DaysInMonth(int.Parse(period.Substring(0, 4)), int.Parse(period.Substring(4, 2)));    //20151231

            // start_date and end_date are compared as strings, so the stored values must be
            // yyyyMMdd for this to follow calendar order.
            List<hr_cu_prod_0001> getBracketParameterTimeForOvertime =
                (from x in ents.hr_cu_prod_0001
                where x.landscape == landscape
                && x.start_date.CompareTo(periodAwalDate) <= 0  //tanggal efektif
                && x.end_date.CompareTo(periodAkhirDate) >= 0   //tanggal akhir efektif
                select x).ToList();

            customVariable["bracketTimeOvertime"] = getBracketParameterTimeForOvertime;
        }
        #endregion

        #region Payroll Calculation Execution
        /// <summary>
        /// Counts, per generated wage-type code, how many of the employee's overtime records reach
        /// a bracket time, and stores the counts in variablePayroll["WTGenerated"]. The
        /// per-employee variables must already be in the dictionary and the bracket rules in the
        /// cache.
        /// </summary>
        public void GenerateWTBracketTimeOvertime(ref Dictionary<string, object> variablePayroll)
        {
            string landscape = variablePayroll["_landscape"] as string;
            // The as-casts turn a stored null or a value of another type into null, which these
            // checks catch; each failed check returns before WTGenerated is written.
            if (landscape == null)
            {
                Log.Error("variable _landscape does not exist.");
                return;
            }
            string startPeriod = variablePayroll["stStartPeriod"] as string;
            string endPeriod = variablePayroll["stEndPeriod"] as string;
            if (startPeriod == null || endPeriod == null)
            {
                Log.Error("variable stStartPeriod or stEndPeriod does not exist.");
                return;
            }
            List<hr_cu0300> wageConfs = variablePayroll["wageTypesConf"] as List<hr_cu0300>;
            if (wageConfs == null)
            {
                Log.Error("variable wageTypesConf does not exist.");
                return;
            }
            hr_md_emp_md0002 empAssign = variablePayroll["empAssignmentEffPayPeriod"] as hr_md_emp_md0002;
            hr_md_emp_md0003 empbasic = variablePayroll["payBasicEffPayPeriod"] as hr_md_emp_md0003;
            if (empAssign == null || empbasic == null)
            {
                Log.Error("variable empAssignmentEffPayPeriod or payBasicEffPayPeriod does not exist.");
                return;
            }

            // The rules come from the shared cache, not from variablePayroll, so a list must
            // already be stored there under "bracketTimeOvertime" before employees are processed.
            List<hr_cu_prod_0001> getBracketParameterTimeForOvertime = 
                PayrollDataCache.Instance.CustomVariable["bracketTimeOvertime"] as List<hr_cu_prod_0001>;
            if (getBracketParameterTimeForOvertime == null)
            {
                Log.Error("variable bracketTimeOvertime does not exist.");
                return;
            }

            List<PersonalOvertime> persOvertimeList = variablePayroll["personalOvertime"] as List<PersonalOvertime>;
            if (persOvertimeList == null)
            {
                Log.Error("variable personalOvertime does not exist.");
                return;
            }

            List<WageType> wageTypes = variablePayroll["additionalPayroll"] as List<WageType>;
            if (wageTypes == null)
            {
                Log.Error("variable additionalPayroll does not exist.");
                return;
            }

            // Keeps only rules that fit this employee: each attribute must equal the employee's
            // value or be the wildcard "*", pay_type is matched against pay_industry, and the pay
            // grade must lie between pay_grade_min and pay_grade_max by string comparison.
            // Example: a rule with pay_grade_min "03" and pay_grade_max "05" matches grade "04"
            // but not "06". The filtered list is assigned to the local only.
            getBracketParameterTimeForOvertime = getBracketParameterTimeForOvertime.AsParallel()
                                                 .Where(y => y.landscape == landscape
                                                 && (y.emp_status == empAssign.employee_status || y.emp_status == "*")
                                                 && (y.emp_subtype == empAssign.employee_subtype || y.emp_subtype == "*")
                                                 && (y.emp_type == empAssign.employee_type || y.emp_type == "*")
                                                 && (y.pay_area == empbasic.pay_area || y.pay_area == "*")
                                                 && (y.pay_class == empbasic.pay_class || y.pay_class == "*")
                                                 && (y.pay_type == empbasic.pay_industry || y.pay_type == "*")
                                                 && (y.pay_grade_min == "*" || y.pay_grade_min.CompareTo(empbasic.pay_grade) <= 0)
                                                 && (y.pay_grade_max == "*" || y.pay_grade_max.CompareTo(empbasic.pay_grade) >= 0)
                                                 ).ToList();

            List<WageType> bracketOvertimeWageTypes = new List<WageType>();
            // Every remaining rule is tested against every overtime record, so one record can add
            // an item for each rule it matches.
            foreach (var p in getBracketParameterTimeForOvertime)
            {
                foreach (var l in persOvertimeList)
                {
                    // daytype and wstype must match exactly; there is no wildcard at this step.
                    if (l.daytype != p.daytype || l.wstype != p.wstype)
                    {
                        continue;
                    }

                    // Type "A" needs both the bracket parameter and the overtime record to be "A".
                    // The item is made when the overtime ends at or after the bracket start, or ends
                    // the next day (day_before_flag "1"). The bracket start is compared as a
                    // 4-character "HHmm" string.
                    if (p.overtime_type == "A" && l.overtime_data.overtime_type=="A")
                    {
                        // A blank time_start means this rule yields nothing for type A records.
                        if (!string.IsNullOrWhiteSpace(p.time_start))
                        {
                            if (p.time_start.Length != 4)
                            {
                                Log.Info(string.Format("bracket Time Overtime : {0} - {1} - {2}, parameter time_start:{3}, not in correct format time (4 digits)"
                                    , p.wstype, p.daytype, p.seq, p.time_start));
                                // continue moves on to the next overtime record, so a malformed
                                // rule is skipped and logged once for each record it meets.
                                continue;
                            }
                            else
                            {
                                // Both times are compared as HHmm strings. Example: bracket 2000
                                // and a record ending 2130 gives 2130 >= 2000, so one item; a
                                // record ending 1945 gives none unless its day_before_flag is "1".
                                bool flg = l.overtime_data.day_before_flag == "1" ||
                                l.overtime_data.time_end.CompareTo(p.time_start) >= 0; 
                                if (flg)
                                {
                                    WageType item = new WageType();
                                    item.StartDate      = startPeriod;
                                    item.EndDate        = endPeriod;
                                    item.Code           = p.wt_generated;
                                    // Description and configuration are taken from the first
                                    // wageTypesConf entry whose code equals wt_generated.
                                    hr_cu0300 confItem   = wageConfs.Where(x => x.code == item.Code).FirstOrDefault();
                                    item.Description    = confItem.description;
                                    item.Configuration  = confItem;
                                    // Number 1 counts this single record; Rate and Amount stay
                                    // zero, so only the count carries value.
                                    item.Number         = 1;
                                    item.Rate           = 0;
                                    item.Amount         = 0;
                                    bracketOvertimeWageTypes.Add(item);
                                }
                            }
                        }
                    }

                    // Type B qualifies when the record starts at or before the bracket's time_end;
                    // day_before_flag plays no part here. Example: bracket end 0700 accepts a
                    // record starting 0530 but not one starting 0730. A blank time_end yields
                    // nothing.
                    if (p.overtime_type == "B" && l.overtime_data.overtime_type == "B")
                    {
                        if (!string.IsNullOrWhiteSpace(p.time_end))
                        {
                            if (p.time_end.Length != 4)
                            {
                                Log.Info(string.Format("bracket Time Overtime : {0} - {1} - {2}, parameter time_end:{3}, not in correct format time (4 digits)"
                                    , p.wstype, p.daytype, p.seq, p.time_end));
                                continue;
                            }
                            else
                            {
                                bool flg =
                                l.overtime_data.time_start.CompareTo(p.time_end) <= 0;
                                if (flg)
                                {
                                    WageType item = new WageType();
                                    item.StartDate = startPeriod;
                                    item.EndDate = endPeriod;
                                    item.Code = p.wt_generated;
                                    hr_cu0300 confItem = wageConfs.Where(x => x.code == item.Code).FirstOrDefault();
                                    item.Description = confItem.description;
                                    item.Configuration = confItem;
                                    item.Number = 1;
                                    item.Rate = 0;
                                    item.Amount = 0;
                                    bracketOvertimeWageTypes.Add(item);
                                }
                            }
                        }
                    }
                }
            }

            // Merges items sharing a code: Number and Amount are summed and the other fields come
            // from the first item in the group. Example: three qualifying records for one code
            // become a single WageType with Number 3. With no items an empty list is stored.
            var wageTypeGrp = bracketOvertimeWageTypes.GroupBy(x => x.Code)
                .Select(g => new WageType
                {
                    Code = g.Key,
                    StartDate = g.Select(y => y.StartDate).First(),
                    EndDate = g.Select(y => y.EndDate).First(),
                    Description = g.Select(y => y.Description).First(),
                    Configuration = g.Select(y => y.Configuration).First(),
                    Number = g.Sum(y => y.Number),
                    Rate = g.Select(y => y.Rate).First(),
                    Amount = g.Sum(y => y.Amount)
                });

            // Overwrites any earlier WTGenerated value, including one set by
            // GenerateWTDurationOfOvertime.
            variablePayroll["WTGenerated"] = wageTypeGrp.ToList();
        }
        #endregion

        #region Payroll Calculation (Open) : GetParameterForOvertimeDurationWTGenerated
        /// <summary>
        /// Loads the duration rules the same way the bracket loader does;
        /// GenerateWTDurationOfOvertime later expects a list under "parameterOvertimeDuration" in
        /// the cache.
        /// </summary>
        public void GetParameterForOvertimeDurationWTGenerated(ZentaRaEntities ents, string landscape, string period,
            List<string> empIDList, ref Dictionary<string, object> customVariable)
        {
            // Same whole-month window as the bracket rules: the rule must cover day 01 through the
            // last day of the period.
            string periodAwalDate = period + "01";    //20151201
            string periodAkhirDate = period + DateTime.DaysInMonth(int.Parse(period.Substring(0, 4)), int.Parse(period.Substring(4, 2)));    //20151231

            List<hr_cu_prod_0002> getParameterOvertimeDuration =
                (from x in ents.hr_cu_prod_0002
                where x.landscape == landscape
                && x.start_date.CompareTo(periodAwalDate) <= 0  //tanggal efektif
                && x.end_date.CompareTo(periodAkhirDate) >= 0   //tanggal akhir efektif
                select x).ToList();

            customVariable["parameterOvertimeDuration"] = getParameterOvertimeDuration;
        }
        #endregion

        #region Private method
        /// <summary>
        /// Returns an overtime length in hundredths of an hour, first moving the start up to
        /// intervallow for type A or the end down to intervalhigh for type B.
        /// </summary>
        private decimal GetTotalJam(string ws_type, string day_type, string wage_type, string overtime_type
            , string day_before_flag, string intervallow, string intervalhigh, string time_start, string time_end)
        {
            decimal totalJamRounding = 0;

            if (overtime_type == "A")
            {
                if (!string.IsNullOrWhiteSpace(intervallow))
                {
                    // A malformed interval is logged and ignored; the calculation continues with
                    // the record's own times.
                    if (intervallow.Length != 4)
                    {
                        Log.Info(string.Format("bracket overtime : {0} - {1} - {2}, parameter intervallow:{3}, not in correct format time (4 digits)"
                            , ws_type, day_type, wage_type, intervallow));
                    }
                    else if (intervallow.CompareTo(time_start) > 0)
                    {
                        // A type A record that starts before intervallow is counted from
                        // intervallow; equal or later starts are kept as they are.
                        time_start = intervallow;
                    }
                }
            }

            if (overtime_type == "B")
            {
                if (!string.IsNullOrWhiteSpace(intervalhigh))
                {
                    if (intervalhigh.Length != 4)
                    {
                        Log.Info(string.Format("bracket overtime : {0} - {1} - {2}, parameter intervalhigh:{3}, not in correct format time (4 digits)"
                            , ws_type, day_type, wage_type, intervalhigh));
                    }
                    else if (intervalhigh.CompareTo(time_end) < 0)
                    {
                        // A type B end later than intervalhigh is cut back to intervalhigh.
                        time_end = intervalhigh;
                    }
                }
            }

            // Both times must be HHmm with at least four digits, or Substring or int.Parse throws.
            int intTimeEnd      = int.Parse(time_end.Substring(0, 2));
            int intTimeStart    = int.Parse(time_start.Substring(0, 2));
            // day_before_flag "1" means the end falls on the next day, so 24 is added to the end
            // hour.
            if (day_before_flag == "1")
                intTimeEnd = intTimeEnd + 24;
            int resultHour      = intTimeEnd - intTimeStart;

            int intMinuteEnd    = int.Parse(time_end.Substring(2, 2));
            int intMinuteStart  = int.Parse(time_start.Substring(2, 2));
            int resultMinute    = intMinuteEnd - intMinuteStart;

            // Hours count 100 each and minutes 100/60 each. Example: 1830 to 2115 gives
            // (21-18)*100 + (15-30)*100/60 = 300 - 25 = 275, that is 2.75 hours; 2200 to 0130 with
            // the flag gives 300 + 50 = 350.
            totalJamRounding = (decimal)(resultHour * 100d) + (decimal)(resultMinute * 100 / 60d);
            
            return totalJamRounding;
        }
        #endregion

        /// <summary>
        /// Turns each overtime record's duration into units of the matching rule's wage type: one
        /// unit once the minimum is reached, plus one more for each full repeat step when the rule
        /// is repeatable. Results are summed per code into variablePayroll["WTGenerated"], as in
        /// the bracket generator.
        /// </summary>
        public void GenerateWTDurationOfOvertime(ref Dictionary<string, object> variablePayroll)
        {
            string landscape = variablePayroll["_landscape"] as string;
            if (landscape == null)
            {
                Log.Error("variable _landscape does not exist.");
                return;
            }
            string startPeriod = variablePayroll["stStartPeriod"] as string;
            string endPeriod = variablePayroll["stEndPeriod"] as string;
            if (startPeriod == null || endPeriod == null)
            {
                Log.Error("variable stStartPeriod or stEndPeriod does not exist.");
                return;
            }
            List<hr_cu0300> wageConfs = variablePayroll["wageTypesConf"] as List<hr_cu0300>;
            if (wageConfs == null)
            {
                Log.Error("variable wageTypesConf does not exist.");
                return;
            }
            hr_md_emp_md0002 empAssign = variablePayroll["empAssignmentEffPayPeriod"] as hr_md_emp_md0002;
            hr_md_emp_md0003 empbasic = variablePayroll["payBasicEffPayPeriod"] as hr_md_emp_md0003;
            if (empAssign == null || empbasic == null)
            {
                Log.Error("variable empAssignmentEffPayPeriod or payBasicEffPayPeriod does not exist.");
                return;
            }

            Dictionary<string, PersonalOvertimeCombine> persOvertimeCombineDict = variablePayroll["persOvertimeCombineDict"] as Dictionary<string, PersonalOvertimeCombine>;
            if (persOvertimeCombineDict == null)
            {
                Log.Error("variable persOvertimeCombineDict does not exist.");
                return;
            }

            // As with the bracket rules, the list must already be in the cache under this key.
            List<hr_cu_prod_0002> getParameterOvertimeDuration =
                PayrollDataCache.Instance.CustomVariable["parameterOvertimeDuration"] as List<hr_cu_prod_0002>;
            if (getParameterOvertimeDuration == null)
            {
                Log.Error("variable parameterOvertimeDuration does not exist.");
                return;
            }

            List<PersonalOvertime> persOvertimeList = variablePayroll["personalOvertime"] as List<PersonalOvertime>;
            if (persOvertimeList == null)
            {
                Log.Error("variable personalOvertime does not exist.");
                return;
            }

            List<WageType> wageTypes = variablePayroll["additionalPayroll"] as List<WageType>;
            if (wageTypes == null)
            {
                Log.Error("variable additionalPayroll does not exist.");
                return;
            }

            // Same employee filter as for the bracket rules: exact value or "*", with the pay
            // grade checked between min and max.
            getParameterOvertimeDuration = getParameterOvertimeDuration.AsParallel()
                .Where(y => y.landscape == landscape 
                && (y.emp_status == empAssign.employee_status || y.emp_status == "*")
                && (y.emp_subtype == empAssign.employee_subtype || y.emp_subtype == "*")
                && (y.emp_type == empAssign.employee_type || y.emp_type == "*")
                && (y.pay_area == empbasic.pay_area || y.pay_area == "*")
                && (y.pay_class == empbasic.pay_class || y.pay_class == "*")
                && (y.pay_type == empbasic.pay_industry || y.pay_type == "*")
                && (y.pay_grade_min == "*" || y.pay_grade_min.CompareTo(empbasic.pay_grade) <= 0)
                && (y.pay_grade_max == "*" || y.pay_grade_max.CompareTo(empbasic.pay_grade) >= 0)
                ).ToList();

            List<WageType> durationOvertimeWageTypes = new List<WageType>();
            foreach (var p in getParameterOvertimeDuration)
            {
                foreach (var l in persOvertimeList)
                {
                    // Besides day type and work schedule type, the overtime type must match here
                    // too, with no wildcard.
                    if (l.daytype != p.daytype || l.wstype != p.wstype || l.overtime_data.overtime_type != p.overtime_type)
                    {
                        continue;
                    }

                    string time_end = l.overtime_data.time_end;
                    string time_start = l.overtime_data.time_start;
                    string day_before_flag = l.overtime_data.day_before_flag;

                    // Same hour and minute arithmetic as GetTotalJam but with no interval
                    // clipping; both times must have at least four digits.
                    int intTimeEnd = int.Parse(time_end.Substring(0, 2));
                    int intTimeStart = int.Parse(time_start.Substring(0, 2));
                    if (day_before_flag == "1")
                        intTimeEnd = intTimeEnd + 24;
                    int resultHour = intTimeEnd - intTimeStart;

                    int intMinuteEnd = int.Parse(time_end.Substring(2, 2));
                    int intMinuteStart = int.Parse(time_start.Substring(2, 2));
                    int resultMinute = intMinuteEnd - intMinuteStart;

                    decimal decimalValue = (decimal)(resultHour * 100d) + (decimal)(resultMinute * 100 / 60d);
                    // Converts hundredths to hours, rounded to two places with Math.Round's
                    // default to-even midpoint rule. Example: 0800 to 1020 gives 200 + 33.33 =
                    // 233.33, so 2.33 hours.
                    decimal decimalHour = Math.Round(decimalValue / 100, 2);

                    // A rule without minimal_duration never produces an item.
                    if (p.minimal_duration != null)
                    {
                        // A duration exactly equal to the minimum counts.
                        if (decimalHour >= p.minimal_duration.Value)
                        {
                            WageType item = new WageType();
                            item.StartDate = startPeriod;
                            item.EndDate = endPeriod;
                            item.Code = p.wt_generated;
                            hr_cu0300 confItem = wageConfs.Where(x => x.code == item.Code).FirstOrDefault();
                            item.Description = confItem.description;
                            item.Configuration = confItem;
                            decimal _Number = 1;
                            // Only a repeatable value of 1 adds extra units; otherwise Number
                            // stays 1.
                            if (p.repeatable == 1)  //repeatable flag
                            {
                                if (p.repeatable_duration != null)  //unit hour
                                {
                                    decimal durationDiff = (decimalHour - p.minimal_duration.Value);
                                    // Example: 5.50 hours, minimum 2 and repeat step 1.5 give
                                    // (5.50 - 2) / 1.5 = 2.33, floored to 2, so Number becomes 3.
                                    // A repeatable_duration of zero makes this decimal division
                                    // throw DivideByZeroException.
                                    decimal decimalDiff = durationDiff / p.repeatable_duration.Value;

                                    decimalDiff = Math.Floor(decimalDiff);
                                    _Number += decimalDiff;
                                }
                            }
                            item.Number = _Number;
                            item.Rate = 0;
                            item.Amount = 0;
                            durationOvertimeWageTypes.Add(item);
                        }
                    }
                }
            }

            // Items sharing a code, from several records or rules, are merged with their Numbers
            // summed, as in the bracket generator.
            var wageTypeGrp = durationOvertimeWageTypes.GroupBy(x => x.Code)
                .Select(g => new WageType
                {
                    Code = g.Key,
                    StartDate = g.Select(y => y.StartDate).First(),
                    EndDate = g.Select(y => y.EndDate).First(),
                    Description = g.Select(y => y.Description).First(),
                    Configuration = g.Select(y => y.Configuration).First(),
                    Number = g.Sum(y => y.Number),
                    Rate = g.Select(y => y.Rate).First(),
                    Amount = g.Sum(y => y.Amount)
                });

            // Replaces any WTGenerated value set earlier, including one from
            // GenerateWTBracketTimeOvertime.
            variablePayroll["WTGenerated"] = wageTypeGrp.ToList();
        }
    }
}
