using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using log4net;
using log4net.Appender;
using log4net.Config;
using SoldeVex.ZentaRa.Product.Core.DataComponent;
using SoldeVex.ZentaRa.Product.HR.PY;
using ZentaRa.Example;

namespace ZentaRa.Tests
{
    /// <summary>Puts a test's own rows, under a landscape of its own, into the PostgreSQL stand-in.</summary>
    public static class Db
    {
        private static readonly string[] Tables =
        {
            "hr_cu_prod_0001", "hr_cu_prod_0002", "hr_cu0300", "hr_md_emp_md0002", "hr_md_emp_md0003",
            "base_cust_ref_ump", "base_cust_ref_jamsostek_pension", "base_cust_ref_emp_office",
            "rpt_spt_bulanan", "rpt_espt_2014",
        };

        public static readonly MemoryAppender Log = new MemoryAppender();

        static Db()
        {
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Db).Assembly), Log);
        }

        /// <summary>Removes the landscape's rows from every table.</summary>
        public static void Reset(string landscape)
        {
            ZentaRaEntities ents = new ZentaRaEntities();
            foreach (string table in Tables)
                ents.Connection.Execute("DELETE FROM " + table + " WHERE landscape = @landscape", new { landscape });
        }

        /// <summary>Inserts one row from the columns of the given objects; the first that names a column gives its value.</summary>
        public static void Insert(string table, params object[] columns)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (object part in columns)
                foreach (var property in part.GetType().GetProperties())
                    values.TryAdd(property.Name, property.GetValue(part));
            new ZentaRaEntities().Connection.Execute(
                "INSERT INTO " + table + " (" + string.Join(", ", values.Keys) + ") VALUES ("
                + string.Join(", ", values.Keys.Select(k => "@" + k)) + ")", new DynamicParameters(values));
        }

        /// <summary>Employee E1 (status 1, office JKT01, grade 05) and the wage type configuration of the given codes.</summary>
        public static void Employee(string landscape, params string[] wageTypeCodes)
        {
            Insert("hr_md_emp_md0002", new { landscape, emp_id = "E1", employee_status = "1", employee_subtype = "P",
                employee_type = "T", employee_area = "JKT", employee_office = "JKT01" });
            Insert("hr_md_emp_md0003", new { landscape, emp_id = "E1", pay_area = "PA1", pay_class = "PC1",
                pay_industry = "PI1", pay_grade = "05", bpjs_kes_type = "KES", bpjs_pen_type = "PEN", bpjs_tk_type = "TK" });
            foreach (string code in wageTypeCodes)
                Insert("hr_cu0300", new { landscape, code, description = "WT " + code, valuation = "A", prorate1 = "Y",
                    prorate_type = "WD", prorate_method = "M" });
        }

        /// <summary>A rule of hr_cu_prod_0001 or hr_cu_prod_0002 for December 2015 that any employee meets.</summary>
        public static object AnyEmployeeRule(string landscape)
        {
            return new { landscape, start_date = "20150101", end_date = "20151231", emp_status = "*", emp_subtype = "*",
                emp_type = "*", pay_area = "*", pay_class = "*", pay_type = "*", pay_grade_min = "*", pay_grade_max = "*",
                wstype = "N", daytype = "WD" };
        }

        /// <summary>E1 in December 2015, as the engine holds it, with a basic wage (code 1000).</summary>
        public static EmployeeRun Run(decimal basicWage, params PersonalOvertime[] overtime)
        {
            return new EmployeeRun
            {
                emp_id = "E1", stStartPeriod = "20151201", stEndPeriod = "20151231",
                startActiveAssignment = "20151201", endActiveAssignment = "20151231", periodPay = "201512", periodRun = "201512",
                cumulationWT = new List<WageType> { new WageType { Code = "1000", Description = "Gaji Pokok", Number = 1, Rate = basicWage, Amount = basicWage } },
                personalOvertime = overtime.ToList(),
                personalWorkShedule = new List<PersonalWorkShedule>(),
            };
        }

        /// <summary>E1 hired on 16 December 2015: 12 of December's 23 working days.</summary>
        public static EmployeeRun Hired(decimal basicWage)
        {
            EmployeeRun hired = Run(basicWage);
            hired.thereHiring = true;
            hired.startActiveAssignment = "20151216";
            hired.personalWorkShedule = Enumerable.Range(1, 31).Select(d => new DateTime(2015, 12, d))
                .Select(d => new PersonalWorkShedule { date = d.ToString("yyyyMMdd"),
                    working_day = d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday }).ToList();
            return hired;
        }

        public static PersonalOvertime Overtime(string type, string start, string end, string dayBeforeFlag = "0")
        {
            return new PersonalOvertime { daytype = "WD", wstype = "N", overtime_data = new PersonalOvertimeData
                { overtime_type = type, time_start = start, time_end = end, day_before_flag = dayBeforeFlag } };
        }

        /// <summary>Opens E1's pay period as the example does, then runs one execution method on E1's variablePayroll.</summary>
        public static List<WageType> Execute(string landscape, EmployeeRun employee, PayrollHost.Execution execution)
        {
            ZentaRaEntities ents = new ZentaRaEntities();
            PayrollHost.Open(ents, landscape, employee.periodPay, new List<string> { employee.emp_id });
            Dictionary<string, object> variablePayroll = PayrollHost.VariablePayroll(ents, landscape, employee);
            execution(ref variablePayroll);
            return (List<WageType>)variablePayroll["WTGenerated"];
        }

        /// <summary>Code, Number, Rate and Amount of each wage type, by code.</summary>
        public static string Show(List<WageType> wageTypes)
        {
            return string.Join(" | ", wageTypes.OrderBy(w => w.Code).Select(w => w.Code + " " + w.Number + " " + w.Rate + " " + w.Amount));
        }
    }
}
