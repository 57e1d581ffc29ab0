/*
 * Generates contribution wage types for an employee's pay period from scheme rows, in three
 * variants that select rows by bpjs_kes_type, bpjs_pen_type and bpjs_tk_type. Each Generate method
 * takes its inputs from the string-keyed dictionary it is given. It resolves each selected row's
 * max and min, either a FIXED value or an amount looked up through the employee's area, office and
 * UMP code, and writes them back onto the shared row objects. It then multiplies the matching
 * cumulated base rate by the row's employer and employee percentages and clamps each amount
 * between min and max; on a hire or termination, wage types whose prorate1 is "Y" are first
 * prorated by working days. Each completed call replaces variablePayroll["WTGenerated"] with its
 * result list, and GetParameterforBPJS stores UMP rows under "refUMP" in its own dictionary, while
 * the Generate methods read "refUMP" from PayrollDataCache.Instance.CustomVariable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoldeVex.ZentaRa.Product.HR.PY;
using SoldeVex.ZentaRa.Product.HR.PY.HR_PY;
using SoldeVex.ZentaRa.Product.Core.DataComponent;
using log4net;
using System.Reflection;
using SoldeVex.ZentaRa.Product.HR.WebComponent.Util;

namespace SoldeVex.ZentaRa.Extended.PY.BusinessComponent
{
    /// <summary>
    /// The class has no instance fields. Every input arrives through the dictionary argument, but
    /// each Generate call edits the scheme row objects in jamsPensConf in place, so those edits
    /// outlive the call.
    /// </summary>
    public class BPJSPayrollExecution
    {
        /// <summary>
        /// One logger for the class, named after its declaring type. The Generate methods log
        /// intermediate amounts at Info and missing inputs at Error.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Loads every UMP reference row for the landscape and stores the list under "refUMP",
        /// replacing any earlier entry. ToList runs the query now, so readers get a fixed list
        /// rather than a live query. A null customVariable throws NullReferenceException on the
        /// store.
        /// </summary>
        public void GetParameterforBPJS(ZentaRaEntities ents, string landscape, string period,
                                           List<string> empIDList, ref Dictionary<string, object> customVariable)
        {
            
            var refUMP = ents.base_cust_ref_ump
                                                    .Where(x => x.landscape == landscape).ToList();
            
            customVariable["refUMP"] = refUMP;
        }

        public void GenerateWT_BPJS(ref Dictionary<string, object> variablePayroll)
        {
            // Reading a missing key throws KeyNotFoundException. The as casts only turn a present
            // value of another type into null, and the null checks further down cover only
            // _landscape, the two assignment records and refUMP.
            string stStartPeriod = variablePayroll["stStartPeriod"] as string;
            string stEndPeriod = variablePayroll["stEndPeriod"] as string;
            string startActiveAssignment = variablePayroll["startActiveAssignment"] as string;
            string endActiveAssignment = variablePayroll["endActiveAssignment"] as string;
            // Feeds only the log below. Substring throws when stStartPeriod is null or shorter
            // than six characters, before any guard has run.
            string periodReal = stStartPeriod.Substring(0, 6);
            // Unboxing throws if the entry is null or not a bool. Together these two flags choose
            // between the prorating branch and the plain clamp branch further down.
            bool thereHiring = (bool)variablePayroll["thereHiring"];
            bool thereTermination = (bool)variablePayroll["thereTermination"];
            
            
            Log.Info(string.Format("stStartPeriod =" + stStartPeriod));
            Log.Info(string.Format("stEndPeriod =" + stEndPeriod));
            Log.Info(string.Format("startActiveAssignment =" + startActiveAssignment)); 
            Log.Info(string.Format("endActiveAssignment =" + endActiveAssignment));
            Log.Info(string.Format("periodPay =" + variablePayroll["periodPay"]));
            Log.Info(string.Format("periodRun =" + variablePayroll["periodRun"]));
            Log.Info(string.Format("periodReal =" + periodReal));



            // Not null-checked. A null list makes AsParallel throw ArgumentNullException when the
            // wage type join is built.
            List<hr_cu0300> wageTypesConf = variablePayroll["wageTypesConf"] as List<hr_cu0300>;
            string _landscape = variablePayroll["_landscape"] as string;
            // First of three guards. Returning here leaves whatever an earlier call stored under
            // "WTGenerated" in place, and the two guards below behave the same way.
            if (_landscape == null)
            {
                Log.Error("variable _landscape does not exist.");
                return;
            }

            // Neither list is checked. The first holds the row objects the loop below edits, and
            // the second holds the base rates the joins read.
            List<base_cust_ref_jamsostek_pension> jamsPensConf = variablePayroll["jamsPensConf"] as List<base_cust_ref_jamsostek_pension>;
            List<WageType> cumulationWT = variablePayroll["cumulationWT"] as List<WageType>;
            // Used only in the prorating branch, where it is passed to GetWorkingDay and
            // GetBaseProrate.
            List<PersonalWorkShedule> personalWorkShedule = variablePayroll["personalWorkShedule"] as List<PersonalWorkShedule>;

            // Used once, for the office-to-UMP-code lookup. A null context throws
            // NullReferenceException at that query.
            ZentaRaEntities ent = variablePayroll["ent"] as ZentaRaEntities;
            hr_md_emp_md0002 empAssignmentEffPayPeriod = variablePayroll["empAssignmentEffPayPeriod"] as hr_md_emp_md0002;
            hr_md_emp_md0003 payBasicEffPayPeriod = variablePayroll["payBasicEffPayPeriod"] as hr_md_emp_md0003;

            // The assignment record supplies the area and office that pick the UMP code, and the
            // pay record supplies the scheme type that picks the rows. Without either, nothing is
            // generated.
            if (empAssignmentEffPayPeriod == null || payBasicEffPayPeriod == null)
            {
                Log.Error("variable empAssignmentEffPayPeriod or payBasicEffPayPeriod does not exist.");
                return;
            }

            // Read from the process-wide PayrollDataCache, not from variablePayroll.
            // GetParameterforBPJS writes "refUMP" into the dictionary it is handed, so this lookup
            // finds that list only if that dictionary is the one this cache exposes.
            List<base_cust_ref_ump> refUMP = PayrollDataCache.Instance.CustomVariable["refUMP"]
                                                    as List<base_cust_ref_ump>;
            // An empty list passes this check, and every UMP minimum then falls back to "0".
            if (refUMP == null)
            {
                Log.Error("variable refUMP does not exist.");
                return;
            }

            // Needed only when a hire or termination meets a wage type whose prorate1 is "Y". A
            // null self throws there and nowhere else.
            HR_PY self = variablePayroll["self"] as HR_PY;


            // Keeps the rows whose type equals the employee's bpjs_kes_type, then passes them
            // through ObjectDistinct with the name "code". AsParallel without AsOrdered fixes no
            // order, so the list order is not fixed. That order decides which row
            // GetSchemeRowLimits finds first when two rows name the same wage type.
            List<base_cust_ref_jamsostek_pension> personalBpjs = jamsPensConf.AsParallel().Where(y => payBasicEffPayPeriod.bpjs_kes_type == y.type)
                                                        .Distinct(new ObjectDistinct<base_cust_ref_jamsostek_pension>("code")).ToList();

            // Held as strings because they are written back into the rows' string max_value and
            // min_value fields.
            string rateMax = "0";
            string rateMin = "0";
            string emparea;
            string empoffice;
            // The loop resolves each scheme row's max and min and writes them back onto the row;
            // the clamps below take each wage type's own row's values (GetSchemeRowLimits).
            decimal max = 0, min = 0;

            // The area is compared with the office table's emp_area and the office with its
            // emp_subarea, both as strings.
            emparea = empAssignmentEffPayPeriod.employee_area.ToString();
            empoffice = empAssignmentEffPayPeriod.employee_office.ToString();
            // Count and First below each evaluate this query, so the lookup runs twice. When no
            // office row matches, the UMP code is empty.
            var strumpcode = ent.base_cust_ref_emp_office.Where(x => x.landscape == _landscape && x.emp_subarea == empoffice && x.emp_area == emparea);
            String umpcode = "";
            // When several office rows match, First takes whichever the data source returns first,
            // since no ordering is applied.
            umpcode = strumpcode.Select(x => x.ump_code).Count() > 0 ? strumpcode.Select(x => x.ump_code).First() : "";

            // A row whose max_type is FIXED keeps its max_value. Any other max_type is overwritten
            // with "0", which GetSchemeRowLimits later reads as having no fixed cap.
            foreach (var pb in personalBpjs)
            {
                if (pb.max_type == "FIXED")
                {
                    // Both branches take the same max_value. The hire, termination or mid-period
                    // start condition only changes which log lines are written.
                    if (thereHiring || thereTermination || stStartPeriod != startActiveAssignment)
                    {
                        rateMax = pb.max_value;
                        // Parsed with the current culture. A non-numeric max_value throws
                        // FormatException and a null one throws ArgumentNullException, ending the
                        // whole call before anything is generated.
                        max = decimal.Parse(pb.max_value);
                        Log.Info(string.Format("decimal awal hire =" + max));
                        Log.Info(string.Format("pb.max_value hire =" + pb.max_value));
                        Log.Info(string.Format("max rate hire=" + rateMax));
                    }
                    else
                    {
                        rateMax = pb.max_value;
                        max = decimal.Parse(pb.max_value);
                        Log.Info(string.Format("decimal awal =" + max));
                        Log.Info(string.Format("pb.max_value =" + pb.max_value));
                        Log.Info(string.Format("max rate=" + rateMax));
                    }
                }
                else
                    rateMax = "0";

                // FIXED copies min_value without parsing it and leaves the local min at its
                // previous value. The string is parsed later in GetSchemeRowLimits.
                if (pb.min_type == "FIXED")
                {
                    rateMin = pb.min_value;
                }
                else if (pb.min_type == "UMP")
                {
                    // Takes the first refUMP amount for the employee's UMP code. FirstOrDefault
                    // yields null when none matches, and the next line turns that into "0".
                    var tmpRateMin = refUMP.Where(x => x.ump_code == umpcode)
                                               .Select(x => x.ump_amount).FirstOrDefault();
                    rateMin = tmpRateMin != null ? tmpRateMin : "0";
                    // ump_amount is a string, so a non-numeric amount throws FormatException here.
                    min = decimal.Parse(rateMin);
                    Log.Info(string.Format("min type ump =" + pb.min_type));
                    Log.Info(string.Format("min rate ump=" + rateMin));
                }
                else
                    rateMin = "0";

                // These rows are the same objects held in the jamsPensConf list that was passed
                // in. Writing max_value and min_value back here changes that list for every later
                // caller that reads it in the same run, and a non-FIXED max, or a min neither FIXED
                // nor UMP, is overwritten with "0". GetSchemeRowLimits reads them back.
                pb.max_value = rateMax;
                pb.min_value = rateMin;

                
            }
            // Starts empty, so an employee with no matching scheme rows still has "WTGenerated"
            // replaced with an empty list rather than keeping the previous call's.
            List<WageType> cumulationWT4BPJS = new List<WageType>();
            if (personalBpjs.Count() != 0)
            {
                // Base amounts: one entry for each cumulated wage type whose code equals a scheme
                // row's base_wt, however many rows share it, rounded to whole units, half away from
                // zero. When no cumulated wage type matches, the next query yields nothing.
                var bpjsBPJSRate = (from y in personalBpjs.AsParallel()
                                    from z in cumulationWT.AsParallel()
                                    where y.base_wt == z.Code
                                    select new WageType
                                    {
                                        // These entries carry only the base rate for the join
                                        // below. Number is 0, and none of them reaches the output
                                        // list.
                                        Code = z.Code,
                                        StartDate = stStartPeriod,
                                        EndDate = stEndPeriod,
                                        Description = z.Description,
                                        Number = 0,
                                        Rate = Math.Round(z.Rate, 0, MidpointRounding.AwayFromZero)
                                    }).Distinct(new ObjectDistinct<WageType>("Code")).ToList();

                // Pairs each configured wage type with each scheme row that names it as
                // employer_wt or employee_wt, using that row's base rate. A code equal to both
                // fields takes the employer percentage, and a wage type named by two rows appears
                // once per row.
                var bpjsWageTypes = (from x in wageTypesConf.AsParallel()
                                     from y in personalBpjs.AsParallel()
                                     from z in bpjsBPJSRate.AsParallel()
                                     where ((x.code == y.employer_wt || x.code == y.employee_wt) && y.base_wt == z.Code)
                                     select new WageType
                                     {
                                         // Number holds the percentage as a fraction, and Amount
                                         // is the percentage times the rounded base, rounded.
                                         // Example: employer_percentage 4 on a base of 10,000,000
                                         // gives Number 0.04 and Amount 400,000. A null percentage
                                         // throws InvalidOperationException on .Value, and an
                                         // empty valuation throws when its first character is
                                         // read.
                                         Code = x.code,
                                         StartDate = stStartPeriod,
                                         EndDate = stEndPeriod,
                                         Description = x.description,
                                         Number = x.code == y.employer_wt
                                                          ? y.employer_percentage.Value / 100
                                                          : y.employee_percentage.Value / 100,
                                         Rate = z.Rate,
                                         Amount = x.code == y.employer_wt
                                                          ? Math.Round((y.employer_percentage.Value * z.Rate) / 100,
                                                                       0, MidpointRounding.AwayFromZero)
                                                          : Math.Round((y.employee_percentage.Value * z.Rate) / 100,
                                                                       0, MidpointRounding.AwayFromZero),
                                         Configuration = x,
                                         Flag = x.valuation[0].ToString()
                                     }
                                       ).ToList();
                // For a hire or leaver, wage types flagged prorate1 "Y" are prorated and clamped,
                // and those flagged "N" are clamped without proration.
                if (thereHiring || thereTermination)
                {
                    // The filtered lists hold the same WageType objects as bpjsWageTypes. The
                    // changes made through them are therefore what ends up in "WTGenerated".
                    var proratedWageTypes = bpjsWageTypes.AsParallel()
                        .Where(x => x.Configuration.prorate1 == "Y").ToList();
                    if (proratedWageTypes.Count() != 0)
                    {

                        // Iteration order does not matter here: each pass reads its own limits and
                        // changes only its own wage type.
                        foreach (var wageType in proratedWageTypes)
                        {
                            // Called before the rate is prorated, so for a row with no fixed cap
                            // the fallback max uses the full-period rate.
                            GetSchemeRowLimits(personalBpjs, wageType, out max, out min);
                            Log.Info(string.Format("Amount sebelum=" + wageType.Amount));
                            // Prorated entries are dated to the active assignment instead of the
                            // pay period.
                            wageType.StartDate = startActiveAssignment;
                            wageType.EndDate = endActiveAssignment;
                            // workingDay counts over the active assignment and baseDays over the
                            // whole pay period, both by the wage type's prorate_type.
                            // GetBaseProrate also takes prorate_method.
                            int workingDay = self.GetWorkingDay(personalWorkShedule, startActiveAssignment, endActiveAssignment, wageType.Configuration.prorate_type);
                            int baseDays = self.GetBaseProrate(personalWorkShedule, wageType.Configuration.prorate_type, wageType.Configuration.prorate_method, stStartPeriod, stEndPeriod);
                            // A baseDays of 0 throws DivideByZeroException. When the prorated rate
                            // reaches max, the full rate is kept and the cap below cuts it.
                            // Example: 30,000,000 over 15 of 20 days gives 22,500,000, which is at
                            // least a max of 12,000,000, so Rate stays 30,000,000. The cap then
                            // sets Rate to 12,000,000 and Amount to 480,000 for Number 0.04.
                            if (wageType.Rate * workingDay / baseDays >= max)
                            {
                                Log.Info(string.Format("amount sesudah=" + wageType.Amount));
                            }
                            else
                            {
                                Log.Info(string.Format("rate sebelum=" + wageType.Rate));
                                // Example: a rate of 10,000,000 over 10 of 20 days becomes
                                // 5,000,000, so Number 0.04 gives Amount 200,000 on the next
                                // lines.
                                wageType.Rate = Math.Round((wageType.Rate * workingDay / baseDays), 0, MidpointRounding.AwayFromZero);
                            }
                            Log.Info(string.Format("rate sesudah=" + wageType.Rate));
                            Log.Info(string.Format("rate number=" + wageType.Number));
                            // The join's Amount is discarded and recomputed from Number and the
                            // possibly prorated rate, then rounded on the next line.
                            wageType.Amount = wageType.Number * wageType.Rate;
                            wageType.Amount = Math.Round(wageType.Amount, 0, MidpointRounding.AwayFromZero);
                            Log.Info(string.Format("wt amount prorate resign/hiring=" + wageType.Amount));

                            // The amount is capped at max × Number and raised to at least min ×
                            // Number, and the rate is replaced by the limit that was used.
                            // Example: max 12,000,000 and Number 0.04 cap the amount at 480,000.
                            if (wageType.Amount > max * wageType.Number)
                            {
                                Log.Info(string.Format("rate*max=" + (max * wageType.Number)));
                                wageType.Rate = Math.Round(max, 0, MidpointRounding.AwayFromZero);
                                wageType.Amount = Math.Round(max * wageType.Number, 0, MidpointRounding.AwayFromZero);
                                Log.Info(string.Format("rate akhir=" + wageType.Rate));
                                Log.Info(string.Format("amount akhir=" + wageType.Amount));
                            }
                            else if (wageType.Amount < min * wageType.Number)
                            {
                                // Raising to the minimum can undo proration. Example: a prorated
                                // rate of 2,000,000 with min 4,000,000 and Number 0.04 gives
                                // 80,000, which is raised to 160,000 with Rate 4,000,000.
                                Log.Info(string.Format("rate*min=" + (min * wageType.Number)));
                                wageType.Rate = Math.Round(min, 0, MidpointRounding.AwayFromZero);
                                wageType.Amount = Math.Round(min * wageType.Number, 0, MidpointRounding.AwayFromZero);
                                Log.Info(string.Format("rate min akhir=" + wageType.Rate));
                                Log.Info(string.Format("amount min akhir=" + wageType.Amount));
                            }


                        }
                    }
                    // The "N" types are clamped without proration, whether or not there are "Y" types.
                    {
                        // Unlike the "Y" types, these keep the Amount built by the join and are
                        // only re-dated and clamped.
                        var wageTypes = bpjsWageTypes.AsParallel()
                                                .Where(x => x.Configuration.prorate1 == "N").ToList();
                        foreach (var wageType in wageTypes)
                        {
                            GetSchemeRowLimits(personalBpjs, wageType, out max, out min);
                            Log.Info(string.Format("Amount sebelum=" + wageType.Amount));
                            wageType.StartDate = startActiveAssignment;
                            wageType.EndDate = endActiveAssignment;

                            // Example: Amount 400,000 with max 8,000,000 and Number 0.04 exceeds
                            // 320,000, so Rate becomes 8,000,000 and Amount 320,000.
                            if (wageType.Amount > max * wageType.Number)
                            {
                                Log.Info(string.Format("rate*max=" + (max * wageType.Number)));
                                wageType.Rate = Math.Round(max, 0, MidpointRounding.AwayFromZero);
                                wageType.Amount = Math.Round(max * wageType.Number, 0, MidpointRounding.AwayFromZero);
                                Log.Info(string.Format("rate akhir=" + wageType.Rate));
                                Log.Info(string.Format("amount akhir=" + wageType.Amount));
                            }
                            else if (wageType.Amount < min * wageType.Number)
                            {
                                Log.Info(string.Format("rate*min=" + (min * wageType.Number)));
                                wageType.Rate = Math.Round(min, 0, MidpointRounding.AwayFromZero);
                                wageType.Amount = Math.Round(min * wageType.Number, 0, MidpointRounding.AwayFromZero);
                                Log.Info(string.Format("rate min akhir=" + wageType.Rate));
                                Log.Info(string.Format("amount min akhir=" + wageType.Amount));
                            }


                        }
                    }
                }
                else
                {
                    
                    // Without a hire or termination nothing is prorated and dates stay on the pay
                    // period. Wage types whose prorate1 is neither "Y" nor "N" keep the join's
                    // Rate and Amount, in this branch and in the other.
                    var wageTypes = bpjsWageTypes.AsParallel()
                                                .Where(x => x.Configuration.prorate1 == "Y" || x.Configuration.prorate1 == "N").ToList();
                    foreach (var wageType in wageTypes)
                    {
                        // Each wage type takes the limits of the first scheme row that names it.
                        // That is its own row unless two rows share the wage type code.
                        GetSchemeRowLimits(personalBpjs, wageType, out max, out min);
                        if (wageType.Amount > max * wageType.Number)
                        {
                            Log.Info(string.Format("rate*max=" + (max * wageType.Number)));
                            wageType.Rate = Math.Round(max, 0, MidpointRounding.AwayFromZero);
                            wageType.Amount = Math.Round(max * wageType.Number, 0, MidpointRounding.AwayFromZero);
                            Log.Info(string.Format("rate akhir=" + wageType.Rate));
                            Log.Info(string.Format("amount akhir=" + wageType.Amount));
                        }
                        else if (wageType.Amount < min * wageType.Number)
                        {
                            Log.Info(string.Format("rate*min=" + (min * wageType.Number)));
                            wageType.Rate = Math.Round(min, 0, MidpointRounding.AwayFromZero);
                            wageType.Amount = Math.Round(min * wageType.Number, 0, MidpointRounding.AwayFromZero);
                            Log.Info(string.Format("rate min akhir=" + wageType.Rate));
                            Log.Info(string.Format("amount min akhir=" + wageType.Amount));
                        }
                    }
                }
                // The unfiltered list is published, so it also carries any wage type that no
                // branch touched.
                cumulationWT4BPJS = bpjsWageTypes;
            }
            // All three Generate methods write this key, so each completed call replaces the
            // previous result.
            variablePayroll["WTGenerated"] = cumulationWT4BPJS;
        }

        /// <summary>
        /// Same flow as GenerateWT_BPJS, with rows chosen by bpjs_pen_type. The FIXED max branch
        /// tests only hire or termination and again differs only in log text. The join re-rounds
        /// the already rounded base rate, prorated amounts are rounded in one step, and the "N"
        /// types go through ClampUnprorated.
        /// </summary>
        public void GenerateWT_BPJSPen(ref Dictionary<string, object> variablePayroll)
        {
            string stStartPeriod = variablePayroll["stStartPeriod"] as string;
            string stEndPeriod = variablePayroll["stEndPeriod"] as string;
            string startActiveAssignment = variablePayroll["startActiveAssignment"] as string;
            string endActiveAssignment = variablePayroll["endActiveAssignment"] as string;

            bool thereHiring = (bool)variablePayroll["thereHiring"];
            bool thereTermination = (bool)variablePayroll["thereTermination"];

            List<hr_cu0300> wageTypesConf = variablePayroll["wageTypesConf"] as List<hr_cu0300>;
            string _landscape = variablePayroll["_landscape"] as string;
            if (_landscape == null)
            {
                Log.Error("variable _landscape does not exist.");
                return;
            }

            List<base_cust_ref_jamsostek_pension> jamsPensConf = variablePayroll["jamsPensConf"] as List<base_cust_ref_jamsostek_pension>;
            List<WageType> cumulationWT = variablePayroll["cumulationWT"] as List<WageType>;
            List<PersonalWorkShedule> personalWorkShedule = variablePayroll["personalWorkShedule"] as List<PersonalWorkShedule>;

            ZentaRaEntities ent = variablePayroll["ent"] as ZentaRaEntities;
            hr_md_emp_md0002 empAssignmentEffPayPeriod = variablePayroll["empAssignmentEffPayPeriod"] as hr_md_emp_md0002;
            hr_md_emp_md0003 payBasicEffPayPeriod = variablePayroll["payBasicEffPayPeriod"] as hr_md_emp_md0003;

            if (empAssignmentEffPayPeriod == null || payBasicEffPayPeriod == null)
            {
                Log.Error("variable empAssignmentEffPayPeriod or payBasicEffPayPeriod does not exist.");
                return;
            }

            // Read from PayrollDataCache as in GenerateWT_BPJS, with the same null guard.
            List<base_cust_ref_ump> refUMP = PayrollDataCache.Instance.CustomVariable["refUMP"]
                                                    as List<base_cust_ref_ump>;
            if (refUMP == null)
            {
                Log.Error("variable refUMP does not exist.");
                return;
            }

            HR_PY self = variablePayroll["self"] as HR_PY;


            // If a row's type matches both bpjs_kes_type and bpjs_pen_type, the same object is
            // selected here and in GenerateWT_BPJS, so both methods rewrite its limits.
            List<base_cust_ref_jamsostek_pension> personalBpjsPen = jamsPensConf.AsParallel().Where(y => payBasicEffPayPeriod.bpjs_pen_type == y.type)
                                                        .Distinct(new ObjectDistinct<base_cust_ref_jamsostek_pension>("code")).ToList();
         
            string rateMax = "0";
            string rateMin = "0";
            string emparea;
            string empoffice;
            // These locals only feed log lines. Every clamp below reads its own limits through
            // GetSchemeRowLimits.
            decimal max = 0, min = 0;

            emparea = empAssignmentEffPayPeriod.employee_area.ToString();
            empoffice = empAssignmentEffPayPeriod.employee_office.ToString();
            // Same office lookup as in GenerateWT_BPJS, evaluated again for this call.
            var strumpcode = ent.base_cust_ref_emp_office.Where(x => x.landscape == _landscape && x.emp_subarea == empoffice && x.emp_area == emparea);
            String umpcode = "";
            umpcode = strumpcode.Select(x => x.ump_code).Count() > 0 ? strumpcode.Select(x => x.ump_code).First() : "";
            // Same write-back as in GenerateWT_BPJS. FIXED keeps max_value, UMP replaces min_value
            // with the looked-up amount, and any other type becomes "0".
            foreach (var pbp in personalBpjsPen)
            {
                if (pbp.max_type == "FIXED")
                {
                    // Both branches parse the same max_value. The hire or termination flag only
                    // changes the log text.
                    if (thereHiring || thereTermination)
                    {
                        rateMax = pbp.max_value;
                        max = decimal.Parse(pbp.max_value);
                        Log.Info(string.Format("decimal awal =" + max));
                        Log.Info(string.Format("pb.max_value =" + pbp.max_value));
                    }
                    else
                    {
                        rateMax = pbp.max_value;
                        max = decimal.Parse(pbp.max_value);
                        Log.Info(string.Format("decimal awal =" + max));
                        Log.Info(string.Format("pbp.max_value =" + pbp.max_value));
                    }
                }
                else
                    rateMax = "0";

                if (pbp.min_type == "FIXED")
                {
                    rateMin = pbp.min_value;
                }
                else if (pbp.min_type == "UMP")
                {
                    // When the employee's UMP code has no refUMP row, rateMin becomes "0", so this
                    // row's minimum is 0.
                    var tmpRateMin = refUMP.Where(x => x.ump_code == umpcode)
                                                .Select(x => x.ump_amount).FirstOrDefault();
                    rateMin = tmpRateMin != null ? tmpRateMin : "0";
                    min = decimal.Parse(rateMin);
                    Log.Info(string.Format("min type ump pen =" + pbp.min_type));
                    Log.Info(string.Format("min rate ump pen=" + rateMin));
                }
                else
                    rateMin = "0";

                pbp.max_value = rateMax;
                pbp.min_value = rateMin;
            }
            // An empty personalBpjsPen leaves this list empty and skips straight to the final
            // store.
            List<WageType> cumulationWT4BPJSPen = new List<WageType>();
            if (personalBpjsPen.Count() != 0)
            {
                // Same base-rate query as in GenerateWT_BPJS: one entry per matching cumulated
                // code, with the rate rounded to whole units.
                var bpjsPensiunBPJSRate = (from y in personalBpjsPen.AsParallel()
                                           from z in cumulationWT.AsParallel()
                                           where y.base_wt == z.Code
                                           select new WageType
                                           {
                                               Code = z.Code,
                                               StartDate = stStartPeriod,
                                               EndDate = stEndPeriod,
                                               Description = z.Description,
                                               Number = 0,
                                               Rate = Math.Round(z.Rate, 0, MidpointRounding.AwayFromZero)
                                           }).Distinct(new ObjectDistinct<WageType>("Code")).ToList();
                // Rounding Rate again leaves the already rounded base rates unchanged. Amount is
                // computed from the same rounded base.
                var bpjsPensiunWageTypes = (from x in wageTypesConf.AsParallel()
                                            from y in personalBpjsPen.AsParallel()
                                            from z in bpjsPensiunBPJSRate.AsParallel()
                                            where ((x.code == y.employer_wt || x.code == y.employee_wt) && y.base_wt == z.Code)
                                            select new WageType
                                            {
                                                Code = x.code,
                                                StartDate = stStartPeriod,
                                                EndDate = stEndPeriod,
                                                Description = x.description,
                                                Number = x.code == y.employer_wt
                                                                 ? y.employer_percentage.Value / 100
                                                                 : y.employee_percentage.Value / 100,
                                                Rate = Math.Round(z.Rate, 0, MidpointRounding.AwayFromZero),
                                                Amount = x.code == y.employer_wt
                                                                 ? Math.Round((y.employer_percentage.Value * z.Rate) / 100, 0, MidpointRounding.AwayFromZero)
                                                                 : Math.Round((y.employee_percentage.Value * z.Rate) / 100, 0, MidpointRounding.AwayFromZero),
                                                Configuration = x,
                                                Flag = x.valuation[0].ToString()
                                            }).ToList();
                // Logs the max left by the last row of the loop, not a per-wage-type limit.
                Log.Info(string.Format("decimal tengah =" + max));

                if (thereHiring || thereTermination)
                {
                    var pensiunWageTypes = bpjsPensiunWageTypes.AsParallel()
                        .Where(x => x.Configuration.prorate1 == "Y")
                        .ToList();
                    // Logs only how many "Y" types the hire or termination branch found.
                    Log.Info(string.Format("Hiring ada tidak=" + pensiunWageTypes.Count().ToString()));
                    if (pensiunWageTypes.Count() != 0)
                    {

                        
                            foreach (var wageType in pensiunWageTypes)
                            {
                                // Called before proration, so a row without a fixed cap falls back
                                // to the larger of its min and the full-period rate.
                                GetSchemeRowLimits(personalBpjsPen, wageType, out max, out min);
                                wageType.StartDate = startActiveAssignment;
                                wageType.EndDate = endActiveAssignment;

                                // Working days over the active assignment are set against base
                                // days over the whole pay period. A baseDays of 0 throws
                                // DivideByZeroException at the comparison below.
                                int workingDay = self.GetWorkingDay(personalWorkShedule, startActiveAssignment, endActiveAssignment,
                                                                    wageType.Configuration.prorate_type);
                                int baseDays = self.GetBaseProrate(personalWorkShedule, wageType.Configuration.prorate_type,
                                                                   wageType.Configuration.prorate_method,
                                                                   stStartPeriod, stEndPeriod);

                                // Example: a rate of 20,000,000 over 5 of 20 days gives 5,000,000,
                                // below a max of 9,000,000, so Rate becomes 5,000,000. A prorated
                                // value at or above max leaves the full rate for the cap to cut.
                                if (wageType.Rate * workingDay / baseDays >= max)
                                {
                                    Log.Info(string.Format("amount sesudah=" + wageType.Amount));
                                }
                                else
                                {
                                    Log.Info(string.Format("rate sebelum=" + wageType.Rate));
                                    wageType.Rate = Math.Round((wageType.Rate * workingDay / baseDays), 0, MidpointRounding.AwayFromZero);
                                }

                                Log.Info(string.Format("rate sesudah=" + wageType.Rate));
                                Log.Info(string.Format("rate number=" + wageType.Number));
                                // Rounds Number × Rate once. GenerateWT_BPJS computes the same
                                // product and rounds it on a separate line.
                                wageType.Amount = Math.Round((wageType.Number * wageType.Rate), 0, MidpointRounding.AwayFromZero);
                                Log.Info(string.Format("wt amount prorate resign/hiring=" + wageType.Amount));

                                // Example: Amount 450,000 with max 9,000,000 and Number 0.04
                                // exceeds 360,000, so Rate becomes 9,000,000 and Amount 360,000.
                                if (wageType.Amount > max * wageType.Number)
                                {
                                    Log.Info(string.Format("rate*max=" + (max * wageType.Number)));
                                    wageType.Rate = Math.Round(max, 0, MidpointRounding.AwayFromZero);
                                    wageType.Amount = Math.Round(max * wageType.Number, 0, MidpointRounding.AwayFromZero);
                                    Log.Info(string.Format("rate akhir=" + wageType.Rate));
                                    Log.Info(string.Format("amount akhir=" + wageType.Amount));
                                }
                                else if (wageType.Amount < min * wageType.Number)
                                {
                                    Log.Info(string.Format("rate*min=" + (min * wageType.Number)));
                                    wageType.Rate = Math.Round(min, 0, MidpointRounding.AwayFromZero);
                                    wageType.Amount = Math.Round(min * wageType.Number, 0, MidpointRounding.AwayFromZero);
                                    Log.Info(string.Format("rate min akhir=" + wageType.Rate));
                                    Log.Info(string.Format("amount min akhir=" + wageType.Amount));
                                }

                            }
                        

                    }
                    // The "N" types are clamped without proration, as in GenerateWT_BPJS.
                    foreach (var wageType in bpjsPensiunWageTypes.Where(x => x.Configuration.prorate1 == "N"))
                    {
                        // These "N" types are dated to the active assignment and clamped on their
                        // unprorated join amount.
                        GetSchemeRowLimits(personalBpjsPen, wageType, out max, out min);
                        ClampUnprorated(wageType, max, min, startActiveAssignment, endActiveAssignment);
                    }
                }
                else
                {
                    // Without a hire or termination, "Y" and "N" types are clamped alike on the
                    // amounts the join built, and their dates stay on the pay period.
                    var pensiunWageTypes = bpjsPensiunWageTypes.AsParallel()
                                                .Where(x => x.Configuration.prorate1 == "Y" || x.Configuration.prorate1 == "N").ToList();
                    foreach (var wageType in pensiunWageTypes)
                    {
                        GetSchemeRowLimits(personalBpjsPen, wageType, out max, out min);
                        if (wageType.Amount > max * wageType.Number)
                        {
                            Log.Info(string.Format("rate*max=" + (max * wageType.Number)));
                            wageType.Rate = Math.Round(max, 0, MidpointRounding.AwayFromZero);
                            wageType.Amount = Math.Round(max * wageType.Number, 0, MidpointRounding.AwayFromZero);
                            Log.Info(string.Format("rate akhir=" + wageType.Rate));
                            Log.Info(string.Format("amount akhir=" + wageType.Amount));
                        }
                        else if (wageType.Amount < min * wageType.Number)
                        {
                            Log.Info(string.Format("rate*min=" + (min * wageType.Number)));
                            wageType.Rate = Math.Round(min, 0, MidpointRounding.AwayFromZero);
                            wageType.Amount = Math.Round(min * wageType.Number, 0, MidpointRounding.AwayFromZero);
                            Log.Info(string.Format("rate min akhir=" + wageType.Rate));
                            Log.Info(string.Format("amount min akhir=" + wageType.Amount));
                        }

                    }

                }
                // Publishes every joined wage type, including any whose prorate1 is neither "Y"
                // nor "N".
                cumulationWT4BPJSPen = bpjsPensiunWageTypes;
            }
            variablePayroll["WTGenerated"] = cumulationWT4BPJSPen;
        }
        /// <summary>
        /// The max and min of the scheme row whose employer_wt or employee_wt is the wage type's
        /// code, as the row loop wrote them back onto it. A row without a fixed max is capped as
        /// in GenerateWT_BPJSTK: at the larger of its min and the wage type's unprorated rate.
        /// </summary>
        private static void GetSchemeRowLimits(List<base_cust_ref_jamsostek_pension> schemeRows, WageType wageType,
                                               out decimal max, out decimal min)
        {
            // First finds a row for any wage type built by the joins, since each one's code came
            // from some row's employer_wt or employee_wt. When two rows name the same code, the
            // earlier row in the list wins.
            base_cust_ref_jamsostek_pension row = schemeRows.First(y => y.employer_wt == wageType.Code || y.employee_wt == wageType.Code);
            // These strings were written back by the caller's loop. A FIXED min_value was copied
            // there without parsing, so a non-numeric one throws FormatException here.
            max = decimal.Parse(row.max_value);
            min = decimal.Parse(row.min_value);
            // Example: min 4,000,000 with an unprorated Rate of 3,000,000 gives max 4,000,000. At
            // Number 0.04 the amount of 120,000 is then raised by the min check to 160,000.
            if (max == 0)
                max = Math.Max(min, wageType.Rate);
        }

        /// <summary>
        /// Clamps a wage type that a hire or leaver does not prorate to max × Number and min ×
        /// Number, over the active assignment, as GenerateWT_BPJS does its "N" types.
        /// </summary>
        private static void ClampUnprorated(WageType wageType, decimal max, decimal min,
                                            string startActiveAssignment, string endActiveAssignment)
        {
            // Re-dates before clamping, so even an entry that stays within its limits is dated to
            // the active assignment.
            wageType.StartDate = startActiveAssignment;
            wageType.EndDate = endActiveAssignment;
            if (wageType.Amount > max * wageType.Number)
            {
                Log.Info(string.Format("rate*max=" + (max * wageType.Number)));
                wageType.Rate = Math.Round(max, 0, MidpointRounding.AwayFromZero);
                wageType.Amount = Math.Round(max * wageType.Number, 0, MidpointRounding.AwayFromZero);
            }
            else if (wageType.Amount < min * wageType.Number)
            {
                // Example: Amount 100,000 with min 4,000,000 and Number 0.04 is below 160,000, so
                // Rate becomes 4,000,000 and Amount 160,000.
                Log.Info(string.Format("rate*min=" + (min * wageType.Number)));
                wageType.Rate = Math.Round(min, 0, MidpointRounding.AwayFromZero);
                wageType.Amount = Math.Round(min * wageType.Number, 0, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Employment variant. Unlike the other two methods, it builds and clamps the wage types
        /// separately for each scheme row and appends every row's result to one list. A row with
        /// max_type FIXED caps only its own wage types.
        /// </summary>
        public void GenerateWT_BPJSTK(ref Dictionary<string, object> variablePayroll)
        {
            string stStartPeriod = variablePayroll["stStartPeriod"] as string;
            string stEndPeriod = variablePayroll["stEndPeriod"] as string;
            string startActiveAssignment = variablePayroll["startActiveAssignment"] as string;
            string endActiveAssignment = variablePayroll["endActiveAssignment"] as string;

            bool thereHiring = (bool)variablePayroll["thereHiring"];
            bool thereTermination = (bool)variablePayroll["thereTermination"];

            List<hr_cu0300> wageTypesConf = variablePayroll["wageTypesConf"] as List<hr_cu0300>;
            string _landscape = variablePayroll["_landscape"] as string;
            if (_landscape == null)
            {
                Log.Error("variable _landscape does not exist.");
                return;
            }

            List<base_cust_ref_jamsostek_pension> jamsPensConf = variablePayroll["jamsPensConf"] as List<base_cust_ref_jamsostek_pension>;
            List<WageType> cumulationWT = variablePayroll["cumulationWT"] as List<WageType>;
            List<PersonalWorkShedule> personalWorkShedule = variablePayroll["personalWorkShedule"] as List<PersonalWorkShedule>;

            ZentaRaEntities ent = variablePayroll["ent"] as ZentaRaEntities;
            hr_md_emp_md0002 empAssignmentEffPayPeriod = variablePayroll["empAssignmentEffPayPeriod"] as hr_md_emp_md0002;
            hr_md_emp_md0003 payBasicEffPayPeriod = variablePayroll["payBasicEffPayPeriod"] as hr_md_emp_md0003;

            if (empAssignmentEffPayPeriod == null || payBasicEffPayPeriod == null)
            {
                Log.Error("variable empAssignmentEffPayPeriod or payBasicEffPayPeriod does not exist.");
                return;
            }

            List<base_cust_ref_ump> refUMP = PayrollDataCache.Instance.CustomVariable["refUMP"]
                                                    as List<base_cust_ref_ump>;
            if (refUMP == null)
            {
                Log.Error("variable refUMP does not exist.");
                return;
            }

            HR_PY self = variablePayroll["self"] as HR_PY;

            // Rows are chosen by bpjs_tk_type. Each row is handled on its own here, so the unfixed
            // order from AsParallel only affects the order of the output.
            List<base_cust_ref_jamsostek_pension> personalBpjs = jamsPensConf.AsParallel().Where(y => payBasicEffPayPeriod.bpjs_tk_type == y.type)
                                                        .Distinct(new ObjectDistinct<base_cust_ref_jamsostek_pension>("code")).ToList();
           
            string rateMax = "0";
            string rateMin = "0";
            string emparea;
            string empoffice;

            emparea = empAssignmentEffPayPeriod.employee_area.ToString();
            empoffice = empAssignmentEffPayPeriod.employee_office.ToString();
            var strumpcode = ent.base_cust_ref_emp_office.Where(x => x.landscape == _landscape && x.emp_subarea == empoffice && x.emp_area == emparea);
            String umpcode = "";
            umpcode = strumpcode.Select(x => x.ump_code).Count() > 0 ? strumpcode.Select(x => x.ump_code).First() : "";

            // cumulationWT4BPJSTK holds one row's result at a time. wageTypes gathers all of them
            // and is what gets published.
            List<WageType> cumulationWT4BPJSTK = new List<WageType>();
            List<WageType> wageTypes = new List<WageType>();
            foreach (var pbp in personalBpjs)
            {
                // Declared per row, so one row's cap or minimum never carries over to the next.
                // rateMax and rateMin outside the loop are reassigned on every path.
                decimal max = 0, min = 0;

                if (pbp.max_type == "FIXED")
                {
                    if (thereHiring || thereTermination)
                    {
                        rateMax = pbp.max_value;
                        max = decimal.Parse(pbp.max_value);
                        Log.Info(string.Format("decimal awal =" + max));
                        Log.Info(string.Format("pb.max_value =" + pbp.max_value));
                    }
                    else
                    {
                        rateMax = pbp.max_value;
                        max = decimal.Parse(pbp.max_value);
                        Log.Info(string.Format("decimal awal =" + max));
                        Log.Info(string.Format("pbp.max_value =" + pbp.max_value));
                    }
                }
                else
                    rateMax = "0";

                // Unlike the other two methods, a FIXED min is parsed here, because this method
                // clamps with the local min instead of calling GetSchemeRowLimits.
                if (pbp.min_type == "FIXED")
                {
                    rateMin = pbp.min_value;
                    min = decimal.Parse(rateMin);
                }
                else if (pbp.min_type == "UMP")
                {
                    var tmpRateMin = refUMP.Where(x => x.ump_code == umpcode)
                                               .Select(x => x.ump_amount).FirstOrDefault();
                    rateMin = tmpRateMin != null ? tmpRateMin : "0";
                    min = decimal.Parse(rateMin);
                    Log.Info(string.Format("min type ump pen =" + pbp.min_type));
                    Log.Info(string.Format("min rate ump pen=" + rateMin));
                }
                else
                    rateMin = "0";

                // Written back as in the other methods, although this method clamps with the
                // locals. Any later reader of jamsPensConf still sees the change.
                pbp.max_value = rateMax;
                pbp.min_value = rateMin;

                // PART BPJS TENAGA KERJA ==============================================================
                if (personalBpjs.Count() != 0)
                {
                    // This row's base rates are not passed through ObjectDistinct. Two cumulated
                    // entries with the row's base_wt therefore give two base rates and two joined
                    // entries per wage type ahead of the Distinct() call.
                    var bpjsTenagaBPJSRate = cumulationWT.AsParallel()
                                                        .Where(z => z.Code == pbp.base_wt)
                                                        .Select(z => new WageType
                                                        {
                                                            Code = z.Code,
                                                            StartDate = stStartPeriod,
                                                            EndDate = stEndPeriod,
                                                            Description = z.Description,
                                                            Number = 0,
                                                            Rate = Math.Round(z.Rate, 0, MidpointRounding.AwayFromZero)
                                                        }).ToList();

                    // Without a fixed cap, the cap becomes the larger of the UMP minimum and the
                    // base rate, so it never cuts the unprorated amount below the base. Example:
                    // min 4,000,000 and rate 5,000,000 give max 5,000,000. A base_wt absent from
                    // cumulationWT gives the row no wage types, and so no cap.
                    if (max == 0 && bpjsTenagaBPJSRate.Count() != 0)
                    {
                        // FirstOrDefault cannot be null here because the count was checked. Only
                        // the first base rate decides the fallback cap.
                        if (min >= bpjsTenagaBPJSRate.FirstOrDefault().Rate)
                        {
                            max = min;
                        }
                        else
                        {
                            max = bpjsTenagaBPJSRate.FirstOrDefault().Rate;
                        }
                    }

                    Log.Info(string.Format("maxAmountTK =" + max));
                    // Joins the configured wage types against this row alone. The employer
                    // percentage wins when a code is both employer_wt and employee_wt.
                    var bpjsTenagaKerjaWageTypes = (from x in wageTypesConf.AsParallel()
                                                   from z in bpjsTenagaBPJSRate.AsParallel()
                                                   where (x.code == pbp.employer_wt || x.code == pbp.employee_wt) && pbp.base_wt == z.Code
                                                   select new WageType
                                                   {
                                                       Code = x.code,
                                                       StartDate = stStartPeriod,
                                                       EndDate = stEndPeriod,
                                                       Description = x.description,
                                                       Number = x.code == pbp.employer_wt
                                                                   ? pbp.employer_percentage.Value / 100
                                                                   : pbp.employee_percentage.Value / 100,
                                                       Rate = Math.Round(z.Rate, 0, MidpointRounding.AwayFromZero),
                                                       Amount = x.code == pbp.employer_wt
                                                                   ? Math.Round((pbp.employer_percentage.Value * z.Rate) / 100, 0, MidpointRounding.AwayFromZero)
                                                                   : Math.Round((pbp.employee_percentage.Value * z.Rate) / 100, 0, MidpointRounding.AwayFromZero),
                                                       Configuration = x,
                                                       Flag = x.valuation[0].ToString()
                                                   }).Distinct().ToList();

                    Log.Info(string.Format("decimal tengah =" + max));

                    // Works like GenerateWT_BPJS but clamps with this row's locals. The fallback
                    // cap derived above from the unprorated base therefore also limits the
                    // prorated amount.
                    if (thereHiring || thereTermination)
                    {
                        var tenagaKerjaWageTypes = bpjsTenagaKerjaWageTypes.AsParallel()
                                                                      .Where(x => x.Configuration.prorate1 == "Y").ToList();
                        Log.Info(string.Format("Hiring ada tidak=" + tenagaKerjaWageTypes.Count().ToString()));
                        if (tenagaKerjaWageTypes.Count() != 0)
                        {
                            foreach (var wageType in tenagaKerjaWageTypes)
                            {
                                wageType.StartDate = startActiveAssignment;
                                wageType.EndDate = endActiveAssignment;

                                
                                int workingDay = self.GetWorkingDay(personalWorkShedule, startActiveAssignment, endActiveAssignment,
                                                                    wageType.Configuration.prorate_type);
                                int baseDays = self.GetBaseProrate(personalWorkShedule, wageType.Configuration.prorate_type,
                                                                   wageType.Configuration.prorate_method,
                                                                   stStartPeriod, stEndPeriod);
                                // A zero baseDays throws DivideByZeroException. Example: a base of
                                // 6,000,000 over 12 of 24 days gives 3,000,000, below a cap of
                                // 6,000,000, so Rate becomes 3,000,000 and Number 0.02 gives
                                // Amount 60,000. A UMP min of 4,000,000 then raises that to
                                // 80,000.
                                if (wageType.Rate * workingDay / baseDays >= max)
                                {
                                    Log.Info(string.Format("amount sesudah=" + wageType.Amount));
                                }
                                else
                                {
                                    Log.Info(string.Format("rate sebelum=" + wageType.Rate));
                                    wageType.Rate = Math.Round((wageType.Rate * workingDay / baseDays), 0, MidpointRounding.AwayFromZero);
                                }

                                Log.Info(string.Format("rate sesudah=" + wageType.Rate));
                                Log.Info(string.Format("rate number=" + wageType.Number));
                                wageType.Amount = Math.Round((wageType.Number * wageType.Rate), 0, MidpointRounding.AwayFromZero);
                                Log.Info(string.Format("wt amount prorate resign/hiring=" + wageType.Amount));

                                if (wageType.Amount > max * wageType.Number)
                                {
                                    Log.Info(string.Format("rate*max=" + (max * wageType.Number)));
                                    wageType.Rate = Math.Round(max, 0, MidpointRounding.AwayFromZero);
                                    wageType.Amount = Math.Round(max * wageType.Number, 0, MidpointRounding.AwayFromZero);
                                    Log.Info(string.Format("rate akhir=" + wageType.Rate));
                                    Log.Info(string.Format("amount akhir=" + wageType.Amount));
                                }
                                else if (wageType.Amount < min * wageType.Number)
                                {
                                    Log.Info(string.Format("rate*min=" + (min * wageType.Number)));
                                    wageType.Rate = Math.Round(min, 0, MidpointRounding.AwayFromZero);
                                    wageType.Amount = Math.Round(min * wageType.Number, 0, MidpointRounding.AwayFromZero);
                                    Log.Info(string.Format("rate min akhir=" + wageType.Rate));
                                    Log.Info(string.Format("amount min akhir=" + wageType.Amount));
                                }
                            }

                        }
                        // The "N" types are clamped without proration, as in GenerateWT_BPJS.
                        foreach (var wageType in bpjsTenagaKerjaWageTypes.Where(x => x.Configuration.prorate1 == "N"))
                            ClampUnprorated(wageType, max, min, startActiveAssignment, endActiveAssignment);
                    }
                    else
                    {
                        // Without a hire or termination, the join's amounts are clamped with this
                        // row's limits and keep the pay-period dates.
                        var tenagaKerjaWageTypes = bpjsTenagaKerjaWageTypes.AsParallel()
                                                .Where(x => x.Configuration.prorate1 == "Y" || x.Configuration.prorate1 == "N").ToList();
                        foreach (var wageType in tenagaKerjaWageTypes)
                        {
                            // Example: with a FIXED max of 12,000,000, a base of 15,000,000 and
                            // Number 0.02, Amount 300,000 exceeds 240,000, so Rate becomes
                            // 12,000,000 and Amount 240,000.
                            if (wageType.Amount > max * wageType.Number)
                            {
                                Log.Info(string.Format("rate*max=" + (max * wageType.Number)));
                                wageType.Rate = Math.Round(max, 0, MidpointRounding.AwayFromZero);
                                wageType.Amount = Math.Round(max * wageType.Number, 0, MidpointRounding.AwayFromZero);
                                Log.Info(string.Format("rate akhir=" + wageType.Rate));
                                Log.Info(string.Format("amount akhir=" + wageType.Amount));
                            }
                            else if (wageType.Amount < min * wageType.Number)
                            {
                                Log.Info(string.Format("rate*min=" + (min * wageType.Number)));
                                wageType.Rate = Math.Round(min, 0, MidpointRounding.AwayFromZero);
                                wageType.Amount = Math.Round(min * wageType.Number, 0, MidpointRounding.AwayFromZero);
                                Log.Info(string.Format("rate min akhir=" + wageType.Rate));
                                Log.Info(string.Format("amount min akhir=" + wageType.Amount));
                            }

                        }

                    }

                    // Replaced on every pass, so the AddRange below appends only this row's
                    // entries.
                    cumulationWT4BPJSTK = bpjsTenagaKerjaWageTypes;
                }
                wageTypes.AddRange(cumulationWT4BPJSTK);
            }
            // Stores the concatenation of every row's wage types. With no selected rows this is an
            // empty list.
            variablePayroll["WTGenerated"] = wageTypes;

        }
    }

}
