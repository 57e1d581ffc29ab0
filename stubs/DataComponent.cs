// Stand-in for the host product's data component: its entity context (ZentaRaEntities) over the
// SQL Server database, and the entity classes that src/ reads. Here each entity set reads its
// PostgreSQL table through Npgsql, and Dapper maps the rows onto the entity classes. Only the
// members that src/ uses are here, plus the key columns that pick a landscape and an employee.
using System;
using System.Collections.Generic;
using System.Data.Common;
using Dapper;
using Npgsql;

namespace SoldeVex.ZentaRa.Product.Core.DataComponent
{
    public class ZentaRaEntities
    {
        /// <summary>The setting that holds the connection string of the database.</summary>
        public const string ConnectionSetting = "ZENTARA_DB";
        public const string DefaultConnectionString = "Host=localhost;Username=zentara;Password=zentara;Database=zentara";

        static ZentaRaEntities()
        {
            // Npgsql runs CommandType.StoredProcedure as a function call only with this switch on.
            AppContext.SetSwitch("Npgsql.EnableStoredProcedureCompatMode", true);
        }

        public ZentaRaEntities()
        {
            Connection = new NpgsqlConnection(Environment.GetEnvironmentVariable(ConnectionSetting) ?? DefaultConnectionString);
        }

        public DbConnection Connection { get; private set; }

        public IEnumerable<hr_cu_prod_0001> hr_cu_prod_0001 { get { return Set<hr_cu_prod_0001>("hr_cu_prod_0001"); } }
        public IEnumerable<hr_cu_prod_0002> hr_cu_prod_0002 { get { return Set<hr_cu_prod_0002>("hr_cu_prod_0002"); } }
        public IEnumerable<hr_cu0300> hr_cu0300 { get { return Set<hr_cu0300>("hr_cu0300"); } }
        public IEnumerable<hr_md_emp_md0002> hr_md_emp_md0002 { get { return Set<hr_md_emp_md0002>("hr_md_emp_md0002"); } }
        public IEnumerable<hr_md_emp_md0003> hr_md_emp_md0003 { get { return Set<hr_md_emp_md0003>("hr_md_emp_md0003"); } }
        public IEnumerable<base_cust_ref_ump> base_cust_ref_ump { get { return Set<base_cust_ref_ump>("base_cust_ref_ump"); } }
        public IEnumerable<base_cust_ref_jamsostek_pension> base_cust_ref_jamsostek_pension { get { return Set<base_cust_ref_jamsostek_pension>("base_cust_ref_jamsostek_pension"); } }
        public IEnumerable<base_cust_ref_emp_office> base_cust_ref_emp_office { get { return Set<base_cust_ref_emp_office>("base_cust_ref_emp_office"); } }

        // Like an entity set, the table is read again each time the set is enumerated.
        private IEnumerable<T> Set<T>(string table)
        {
            foreach (T row in Connection.Query<T>("SELECT * FROM " + table))
                yield return row;
        }
    }

    public class hr_cu_prod_0001
    {
        public string landscape { get; set; }
        public string seq { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string emp_status { get; set; }
        public string emp_subtype { get; set; }
        public string emp_type { get; set; }
        public string pay_area { get; set; }
        public string pay_class { get; set; }
        public string pay_type { get; set; }
        public string pay_grade_min { get; set; }
        public string pay_grade_max { get; set; }
        public string wstype { get; set; }
        public string daytype { get; set; }
        public string overtime_type { get; set; }
        public string time_start { get; set; }
        public string time_end { get; set; }
        public string wt_generated { get; set; }
    }

    public class hr_cu_prod_0002
    {
        public string landscape { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string emp_status { get; set; }
        public string emp_subtype { get; set; }
        public string emp_type { get; set; }
        public string pay_area { get; set; }
        public string pay_class { get; set; }
        public string pay_type { get; set; }
        public string pay_grade_min { get; set; }
        public string pay_grade_max { get; set; }
        public string wstype { get; set; }
        public string daytype { get; set; }
        public string overtime_type { get; set; }
        public decimal? minimal_duration { get; set; }
        public int? repeatable { get; set; }
        public decimal? repeatable_duration { get; set; }
        public string wt_generated { get; set; }
    }

    public class hr_cu0300
    {
        public string landscape { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string valuation { get; set; }
        public string prorate1 { get; set; }
        public string prorate_type { get; set; }
        public string prorate_method { get; set; }
    }

    public class hr_md_emp_md0002
    {
        public string landscape { get; set; }
        public string emp_id { get; set; }
        public string employee_status { get; set; }
        public string employee_subtype { get; set; }
        public string employee_type { get; set; }
        public string employee_area { get; set; }
        public string employee_office { get; set; }
    }

    public class hr_md_emp_md0003
    {
        public string landscape { get; set; }
        public string emp_id { get; set; }
        public string pay_area { get; set; }
        public string pay_class { get; set; }
        public string pay_industry { get; set; }
        public string pay_grade { get; set; }
        public string bpjs_kes_type { get; set; }
        public string bpjs_pen_type { get; set; }
        public string bpjs_tk_type { get; set; }
    }

    public class base_cust_ref_ump
    {
        public string landscape { get; set; }
        public string ump_code { get; set; }
        public string ump_amount { get; set; }
    }

    public class base_cust_ref_jamsostek_pension
    {
        public string landscape { get; set; }
        public string type { get; set; }
        public string code { get; set; }
        public string base_wt { get; set; }
        public string employer_wt { get; set; }
        public string employee_wt { get; set; }
        public decimal? employer_percentage { get; set; }
        public decimal? employee_percentage { get; set; }
        public string max_type { get; set; }
        public string max_value { get; set; }
        public string min_type { get; set; }
        public string min_value { get; set; }
    }

    public class base_cust_ref_emp_office
    {
        public string landscape { get; set; }
        public string emp_area { get; set; }
        public string emp_subarea { get; set; }
        public string ump_code { get; set; }
    }
}
