using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.IO;

using SoldeVex.ZentaRa.Product.Core.DataComponent;
using Microsoft.Data.Extensions;

using log4net;
using System.Reflection;


namespace SoldeVex.ZentaRa.Extended.PY.BusinessComponent
{
    public class HR_PY_Ext
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static DataTable GetDataSPTBulanan(string landscape, string companycode, string paygroup, string payperiod, string emp_area, string emp_office, string tax_office)
        {
            DataTable oResult = new DataTable();
            ZentaRaEntities DBContext = new ZentaRaEntities();

            SqlParameter[] arrspar = new SqlParameter[] {
                new SqlParameter("landscape", landscape),
                new SqlParameter("companycode", companycode), 
                new SqlParameter("paygroup", paygroup),
                new SqlParameter("payperiod", payperiod), 
                new SqlParameter("emp_area", emp_area),
                new SqlParameter("emp_office", emp_office), 
                new SqlParameter("tax_office", tax_office), 

            };
            System.Data.Common.DbCommand cmd = DBContext.CreateStoreCommand("Rpt_Product_HR_PY_SPTBulanan", CommandType.StoredProcedure, arrspar);
            cmd.CommandTimeout = 300;
            using (cmd.Connection.CreateConnectionScope())
            {
                using System.Data.Common.DbDataReader DataReader = cmd.ExecuteReader();

                for (int i = 0; i < DataReader.FieldCount; i++)
                {
                    string ColumnName = DataReader.GetName(i);
                    oResult.Columns.Add(ColumnName, typeof(string));
                }

                while (DataReader.Read())
                {
                    DataRow dr = oResult.NewRow();

                    for (int i = 0; i < DataReader.FieldCount; i++)
                    {
                        dr[i] = DataReader[i];
                    }

                    oResult.Rows.Add(dr);
                }
            }

            return oResult;
        }

        public static byte[] GetCSVFileSPTBulanan(string landscape, string companycode, string paygroup, string payperiod, string emp_area, string emp_office, string tax_office)
        {
            byte[] oResult = new byte[] { };
            try
            {
                DataTable dtReports = GetDataSPTBulanan(landscape, companycode, paygroup, payperiod, emp_area, emp_office, tax_office);

                MemoryStream ms = new MemoryStream();
                TextWriter sw = new StreamWriter(ms);

                Dictionary<string, string> dicOutput = new Dictionary<string, string>();
                dicOutput.Add("Masa Pajak", "bulan");
                dicOutput.Add("Tahun Pajak", "tahun");
                dicOutput.Add("Pembetulan", "pembetulan");
                dicOutput.Add("NPWP", "npwp_no");
                dicOutput.Add("Nama", "emp_name");
                dicOutput.Add("Kode Pajak", "kode_pajak");
                dicOutput.Add("Jumlah Bruto", "TGI");
                dicOutput.Add("Jumlah PPh", "MT");


                StringBuilder strLine = new StringBuilder();
                foreach (string s in dicOutput.Keys)
                {
                    strLine.AppendFormat("{0};", s);
                }
                strLine.AppendFormat("Kode Negara{0}", Environment.NewLine);

                sw.Write(strLine.ToString());


                for (int i = 0; i < dtReports.Rows.Count; i++)
                {
                    strLine.Clear();
                    foreach (KeyValuePair<string, string> pair in dicOutput)
                    {
                        if (pair.Key == "Pembetulan")
                            strLine.Append("0;");
                        else
                            strLine.AppendFormat("{0};", dtReports.Rows[i][pair.Value].ToString());
                    }
                    strLine.AppendFormat("{0}", Environment.NewLine);

                    sw.Write(strLine.ToString());
                }
                sw.Close();

                oResult = ms.ToArray();
            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
                oResult = null;
            }

            return oResult;
        }

        public static DataTable GetDataESPT2014(string _landscape, string _company_code,
            string _tax_office,
            string _year,
            string _employee_status,
            string _payroll_group,
            string _emp_id_beg,
            string _emp_id_end)
        {
            DataTable oResult = new DataTable();

            oResult.Columns.Add("Masa Pajak", typeof(string));
            oResult.Columns.Add("Tahun Pajak", typeof(string));
            oResult.Columns.Add("Pembetulan", typeof(string));
            oResult.Columns.Add("Nomor Bukti Potong", typeof(string));
            oResult.Columns.Add("Masa Perolehan Awal", typeof(string));
            oResult.Columns.Add("Masa Perolehan Akhir", typeof(string));
            oResult.Columns.Add("NPWP", typeof(string));
            oResult.Columns.Add("NIK", typeof(string));
            oResult.Columns.Add("Nama", typeof(string));
            oResult.Columns.Add("Alamat", typeof(string));
            oResult.Columns.Add("Jenis Kelamin", typeof(string));
            oResult.Columns.Add("Status PTKP", typeof(string));
            oResult.Columns.Add("Jumlah Tanggungan", typeof(string));
            oResult.Columns.Add("Nama Jabatan", typeof(string));
            oResult.Columns.Add("WP Luar Negeri", typeof(string));
            oResult.Columns.Add("Kode Negara", typeof(string));
            oResult.Columns.Add("Kode Pajak", typeof(string));
            oResult.Columns.Add("Jumlah 1", typeof(string));
            oResult.Columns.Add("Jumlah 2", typeof(string));
            oResult.Columns.Add("Jumlah 3", typeof(string));
            oResult.Columns.Add("Jumlah 4", typeof(string));
            oResult.Columns.Add("Jumlah 5", typeof(string));
            oResult.Columns.Add("Jumlah 6", typeof(string));
            oResult.Columns.Add("Jumlah 7", typeof(string));
            oResult.Columns.Add("Jumlah 8", typeof(string));
            oResult.Columns.Add("Jumlah 9", typeof(string));
            oResult.Columns.Add("Jumlah 10", typeof(string));
            oResult.Columns.Add("Jumlah 11", typeof(string));
            oResult.Columns.Add("Jumlah 12", typeof(string));
            oResult.Columns.Add("Jumlah 13", typeof(string));
            oResult.Columns.Add("Jumlah 14", typeof(string));
            oResult.Columns.Add("Jumlah 15", typeof(string));
            oResult.Columns.Add("Jumlah 16", typeof(string));
            oResult.Columns.Add("Jumlah 17", typeof(string));
            oResult.Columns.Add("Jumlah 18", typeof(string));
            oResult.Columns.Add("Jumlah 19", typeof(string));
            oResult.Columns.Add("Jumlah 20", typeof(string));
            oResult.Columns.Add("Status Pindah", typeof(string));
            oResult.Columns.Add("NPWP Pemotong", typeof(string));
            oResult.Columns.Add("Nama Pemotong", typeof(string));
            oResult.Columns.Add("Tanggal Bukti Potong", typeof(string));

            ZentaRaEntities DBContext = new ZentaRaEntities();

            SqlParameter[] arrspar = new SqlParameter[] {
                new SqlParameter("landscape", _landscape)
                , new SqlParameter("company_code", _company_code)
                , new SqlParameter("tax_office", _tax_office)
                , new SqlParameter("year", _year)
                , new SqlParameter("employee_status", _employee_status)
                , new SqlParameter("payroll_group", _payroll_group)
                , new SqlParameter("emp_id_beg", _emp_id_beg)
                , new SqlParameter("emp_id_end", _emp_id_end)
                };
            System.Data.Common.DbCommand cmd = DBContext.CreateStoreCommand("Rpt_HR_PY_eSPT_2014", CommandType.StoredProcedure, arrspar);
            cmd.CommandTimeout = 300;
            using (cmd.Connection.CreateConnectionScope())
            {
                using System.Data.Common.DbDataReader DataReader = cmd.ExecuteReader();

                while (DataReader.Read())
                {
                    DataRow dr = oResult.NewRow();

                    for (int i = 0; i < DataReader.FieldCount; i++)
                    {
                        dr[i] = DataReader[i];
                    }

                    oResult.Rows.Add(dr);
                }
            }

            return oResult;
        }
    }
}
