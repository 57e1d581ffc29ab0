// The start: does the host's part that calls the extension, and no more. "payroll FILE" runs the
// payroll engine's calls for the employees in FILE; "spt" and "espt" are the report pages' calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.Json;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using SoldeVex.ZentaRa.Extended.PY.BusinessComponent;
using SoldeVex.ZentaRa.Product.Core.DataComponent;
using SoldeVex.ZentaRa.Product.HR.PY;
using SoldeVex.ZentaRa.Product.HR.PY.HR_PY;

namespace ZentaRa.Example
{
    /// <summary>The input of "payroll": a landscape, a period (yyyyMM) and the employees to run.</summary>
    public class PayrollFile
    {
        /// <summary>
        /// Read with case-insensitive names, so a JSON key such as "Landscape" fills this too.
        /// period reaches only PayrollHost.Open; the execution methods get each employee's own
        /// periodPay and periodRun instead.
        /// </summary>
        public string landscape { get; set; }
        public string period { get; set; }
        public List<EmployeeRun> employees { get; set; }
    }

    /// <summary>What the payroll engine holds for one employee in the period.</summary>
    public class EmployeeRun
    {
        /// <summary>
        /// Picks the employee's rows of hr_md_emp_md0002 and hr_md_emp_md0003 in VariablePayroll
        /// and goes into the id list given to Open; it is not itself a key of variablePayroll.
        /// </summary>
        public string emp_id { get; set; }
        public string stStartPeriod { get; set; }
        public string stEndPeriod { get; set; }
        public string startActiveAssignment { get; set; }
        public string endActiveAssignment { get; set; }
        public string periodPay { get; set; }
        public string periodRun { get; set; }
        public bool thereHiring { get; set; }
        public bool thereTermination { get; set; }
        /// <summary>
        /// These lists go into variablePayroll as the same objects, not copies, so a change one
        /// execution method makes to them is seen by the methods after it for this employee.
        /// </summary>
        public List<WageType> cumulationWT { get; set; }
        public List<PersonalOvertime> personalOvertime { get; set; }
        public List<PersonalWorkShedule> personalWorkShedule { get; set; }
    }

    /// <summary>
    /// Plays the payroll engine's side of the calls: it opens the period's parameters into the
    /// process-wide cache, builds each employee's variablePayroll and lists the execution methods
    /// in run order.
    /// </summary>
    public static class PayrollHost
    {
        /// <summary>
        /// Through ref a method may put a new dictionary in place of the caller's, and Payroll goes
        /// on with whichever dictionary the method leaves there.
        /// </summary>
        public delegate void Execution(ref Dictionary<string, object> variablePayroll);

        /// <summary>
        /// One instance of each class serves Open and every execution for every employee, so any
        /// state these objects keep in fields lasts for the whole process.
        /// </summary>
        private static readonly CustomPayrollExecution Custom = new CustomPayrollExecution();
        private static readonly BPJSPayrollExecution Bpjs = new BPJSPayrollExecution();

        /// <summary>The execution methods, in the order the engine calls them.</summary>
        public static readonly (string Name, Execution Run)[] Executions =
        {
            ("GenerateWTBracketTimeOvertime", Custom.GenerateWTBracketTimeOvertime),
            ("GenerateWTDurationOfOvertime", Custom.GenerateWTDurationOfOvertime),
            ("GenerateWT_BPJS", Bpjs.GenerateWT_BPJS),
            ("GenerateWT_BPJSPen", Bpjs.GenerateWT_BPJSPen),
            ("GenerateWT_BPJSTK", Bpjs.GenerateWT_BPJSTK),
        };

        /// <summary>Calls the three open methods once, into PayrollDataCache.Instance.CustomVariable.</summary>
        public static void Open(ZentaRaEntities ents, string landscape, string period, List<string> empIDList)
        {
            // The open methods add their parameters to this process-wide dictionary, and the
            // execution methods later look them up there; Payroll and Db.Execute therefore call
            // Open before any execution.
            Dictionary<string, object> customVariable = PayrollDataCache.Instance.CustomVariable;
            Custom.GetBracketParameterTimeForOvertime(ents, landscape, period, empIDList, ref customVariable);
            Custom.GetParameterForOvertimeDurationWTGenerated(ents, landscape, period, empIDList, ref customVariable);
            Bpjs.GetParameterforBPJS(ents, landscape, period, empIDList, ref customVariable);
        }

        /// <summary>Every key that the execution methods read, for one employee.</summary>
        public static Dictionary<string, object> VariablePayroll(ZentaRaEntities ents, string landscape, EmployeeRun employee)
        {
            // A new dictionary for each employee, so WTGenerated, additionalPayroll and
            // persOvertimeCombineDict never carry over from the employee before. The two employee
            // rows come out null when the landscape has no row for emp_id.
            return new Dictionary<string, object>
            {
                ["_landscape"] = landscape,
                ["stStartPeriod"] = employee.stStartPeriod,
                ["stEndPeriod"] = employee.stEndPeriod,
                ["startActiveAssignment"] = employee.startActiveAssignment,
                ["endActiveAssignment"] = employee.endActiveAssignment,
                ["periodPay"] = employee.periodPay,
                ["periodRun"] = employee.periodRun,
                ["thereHiring"] = employee.thereHiring,
                ["thereTermination"] = employee.thereTermination,
                ["cumulationWT"] = employee.cumulationWT,
                ["personalOvertime"] = employee.personalOvertime,
                ["personalWorkShedule"] = employee.personalWorkShedule,
                ["wageTypesConf"] = ents.hr_cu0300.Where(x => x.landscape == landscape).ToList(),
                ["jamsPensConf"] = ents.base_cust_ref_jamsostek_pension.Where(x => x.landscape == landscape).ToList(),
                ["empAssignmentEffPayPeriod"] = ents.hr_md_emp_md0002.FirstOrDefault(x => x.landscape == landscape && x.emp_id == employee.emp_id),
                ["payBasicEffPayPeriod"] = ents.hr_md_emp_md0003.FirstOrDefault(x => x.landscape == landscape && x.emp_id == employee.emp_id),
                ["additionalPayroll"] = new List<WageType>(),
                ["persOvertimeCombineDict"] = new Dictionary<string, PersonalOvertimeCombine>(),
                ["ent"] = ents,
                ["self"] = new HR_PY(),
            };
        }
    }

    public static class Program
    {
        /// <summary>
        /// Returns the exit code: 0 on success, 1 when spt yields no CSV, and 2 for a usage error.
        /// </summary>
        public static int Main(string[] args)
        {
            // The methods' own messages go to standard error, so that standard output holds only
            // the results.
            PatternLayout layout = new PatternLayout("%-5level %logger{1} - %message%newline");
            ConsoleAppender appender = new ConsoleAppender { Layout = layout, Target = ConsoleAppender.ConsoleError };
            // Must run after Layout and Target are set, because log4net applies an appender's
            // options only on ActivateOptions.
            appender.ActivateOptions();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Program).Assembly), appender);

            // A command is chosen by its first word and an exact argument count. Any other count,
            // even with a known command, falls through to the usage text and exit code 2.
            if (args.Length == 2 && args[0] == "payroll")
                return Payroll(args[1]);
            if (args.Length == 8 && args[0] == "spt")
            {
                byte[] csv = HR_PY_Ext.GetCSVFileSPTBulanan(args[1], args[2], args[3], args[4], args[5], args[6], args[7]);
                // No CSV gives exit code 1 with nothing written to standard output.
                if (csv == null)
                    return 1;
                // The bytes go to the raw output stream, not through Console.Out, so no text
                // encoding or trailing newline is added to the CSV.
                using (Stream output = Console.OpenStandardOutput())
                    output.Write(csv, 0, csv.Length);
                return 0;
            }
            if (args.Length == 9 && args[0] == "espt")
            {
                DataTable rows = HR_PY_Ext.GetDataESPT2014(args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8]);
                // First the column names joined by semicolons, then one line per row. Each value
                // prints by its ToString, so a DBNull becomes an empty field: columns A and B with
                // a row (x, DBNull) print "A;B" and then "x;".
                Console.WriteLine(string.Join(";", rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow row in rows.Rows)
                    Console.WriteLine(string.Join(";", row.ItemArray));
                return 0;
            }
            Console.Error.WriteLine("usage: payroll FILE\n"
                + "       spt landscape companycode paygroup payperiod emp_area emp_office tax_office\n"
                + "       espt landscape company_code tax_office year employee_status payroll_group emp_id_beg emp_id_end");
            return 2;
        }

        private static int Payroll(string file)
        {
            // Keys that name no property are ignored.
            PayrollFile input = JsonSerializer.Deserialize<PayrollFile>(File.ReadAllText(file),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            ZentaRaEntities ents = new ZentaRaEntities();
            // Runs once, before any employee is computed, with the file-level period; every
            // employee then reads the same cached parameters.
            PayrollHost.Open(ents, input.landscape, input.period, input.employees.Select(e => e.emp_id).ToList());

            foreach (EmployeeRun employee in input.employees)
            {
                Dictionary<string, object> variablePayroll = PayrollHost.VariablePayroll(ents, input.landscape, employee);
                // The five methods run in the order of Executions on the same dictionary. A key
                // one of them adds stays visible to the ones after it; only WTGenerated is cleared
                // between them.
                foreach ((string name, PayrollHost.Execution run) in PayrollHost.Executions)
                {
                    // A method that stops on a missing variable writes no WTGenerated; the one of
                    // the method before must not show in its place.
                    variablePayroll.Remove("WTGenerated");
                    run(ref variablePayroll);
                    Console.WriteLine("{0} {1}:", employee.emp_id, name);
                    // A WTGenerated of any other type, or a null one, is reported the same way as
                    // a missing one.
                    if (!(variablePayroll.TryGetValue("WTGenerated", out object generated) && generated is List<WageType> wageTypes))
                    {
                        Console.WriteLine("  (no WTGenerated)");
                        continue;
                    }
                    // Sorted by code with the default string comparer; each value is padded to a
                    // fixed width so the columns line up across employees.
                    foreach (WageType wt in wageTypes.OrderBy(w => w.Code))
                        Console.WriteLine("  {0,-8} {1,-28} Number {2,-8} Rate {3,-12} Amount {4,-10} {5}-{6}",
                            wt.Code, wt.Description, wt.Number, wt.Rate, wt.Amount, wt.StartDate, wt.EndDate);
                }
            }
            // Still 0 when some methods wrote no WTGenerated; those appear only as "(no
            // WTGenerated)" lines.
            return 0;
        }
    }
}
