/*
 * Tests for two report exports in HR_PY_Ext. The SPT test checks the exact bytes of the
 * semicolon-separated CSV built from rpt_spt_bulanan. The eSPT test checks which rpt_espt_2014
 * rows a DataTable returns and the display names of its columns.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using SoldeVex.ZentaRa.Extended.PY.BusinessComponent;
using Xunit;

namespace ZentaRa.Tests
{
    public class ReportTests
    {
        [Fact]
        public void SptCsvHoldsTheHeaderAndTheFieldsOfTheMatchingRowsOnly()
        {
            const string L = "T_SPT";
            Db.Reset(L);
            var keys = new { landscape = L, companycode = "C01", paygroup = "PG1", payperiod = "201512", emp_area = "JKT", emp_office = "JKT01", tax_office = "KPP01" };
            var row = new { bulan = "12", tahun = "2015", npwp_no = "012345678901000", emp_name = "Budi", kode_pajak = "21-100-01", tgi = 12000000, mt = 450000 };
            Db.Insert("rpt_spt_bulanan", keys, row);
            // The two extra rows differ only in pay period or tax office, and each must be left
            // out of the export.
            Db.Insert("rpt_spt_bulanan", new { payperiod = "201511" }, keys, row);
            Db.Insert("rpt_spt_bulanan", new { tax_office = "KPP02" }, keys, row);

            byte[] csv = HR_PY_Ext.GetCSVFileSPTBulanan(L, "C01", "PG1", "201512", "JKT", "JKT01", "KPP01");

            string nl = Environment.NewLine;
            // The header and each row end with Environment.NewLine. Pembetulan comes out as 0 even
            // though the row sets no such value. The empty Kode Negara field leaves a trailing
            // semicolon.
            Assert.Equal("Masa Pajak;Tahun Pajak;Pembetulan;NPWP;Nama;Kode Pajak;Jumlah Bruto;Jumlah PPh;Kode Negara" + nl
                + "12;2015;0;012345678901000;Budi;21-100-01;12000000;450000;" + nl, Encoding.UTF8.GetString(csv));
        }

        [Fact]
        public void Espt2014ReturnsTheRowsOfTheEmployeeRangeInItsColumns()
        {
            const string L = "T_ESPT";
            Db.Reset(L);
            var keys = new { landscape = L, company_code = "C01", tax_office = "KPP01", year = "2015", employee_status = "1", payroll_group = "PG1" };
            foreach (string emp_id in new[] { "E1", "E2", "E3" })
                Db.Insert("rpt_espt_2014", new { emp_id, nama = "Nama " + emp_id, masa_pajak = "12", jumlah_20 = 6985000, tanggal_bukti_potong = "31-12-2015" }, keys);
            // E3 falls outside the E1 to E2 range, and the 2014 row for E2 has the wrong year, so
            // neither may be returned.
            Db.Insert("rpt_espt_2014", new { emp_id = "E2", year = "2014", nama = "Last year" }, keys);

            DataTable rows = HR_PY_Ext.GetDataESPT2014(L, "C01", "KPP01", "2015", "1", "PG1", "E1", "E2");

            // Names are sorted before comparing because the test does not depend on the row order.
            Assert.Equal(new[] { "Nama E1", "Nama E2" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["Nama"]).OrderBy(n => n));
            DataRow first = rows.Rows[0];
            // E1 and E2 hold the same values here, so checking whichever row comes first is
            // enough. The numeric jumlah_20 is read back as the string "6985000".
            Assert.Equal(("12", "6985000", "31-12-2015"), ((string)first["Masa Pajak"], (string)first["Jumlah 20"], (string)first["Tanggal Bukti Potong"]));
        }
    }
}
