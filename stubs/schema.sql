-- Stand-in for the host's SQL Server database: the tables that src/ reads, and the two stored
-- procedures that HR_PY_Ext calls, as PostgreSQL functions that read stand-in tables of their own.
-- Dates are yyyyMMdd strings and times "HHmm" strings, as the code compares them.

SET client_min_messages = warning;

CREATE TABLE IF NOT EXISTS hr_cu_prod_0001 (
    landscape text, seq text, start_date text, end_date text,
    emp_status text, emp_subtype text, emp_type text,
    pay_area text, pay_class text, pay_type text, pay_grade_min text, pay_grade_max text,
    wstype text, daytype text, overtime_type text, time_start text, time_end text, wt_generated text
);

CREATE TABLE IF NOT EXISTS hr_cu_prod_0002 (
    landscape text, start_date text, end_date text,
    emp_status text, emp_subtype text, emp_type text,
    pay_area text, pay_class text, pay_type text, pay_grade_min text, pay_grade_max text,
    wstype text, daytype text, overtime_type text,
    minimal_duration numeric, repeatable int, repeatable_duration numeric, wt_generated text
);

CREATE TABLE IF NOT EXISTS hr_cu0300 (
    landscape text, code text, description text, valuation text,
    prorate1 text, prorate_type text, prorate_method text
);

CREATE TABLE IF NOT EXISTS hr_md_emp_md0002 (
    landscape text, emp_id text, employee_status text, employee_subtype text, employee_type text,
    employee_area text, employee_office text
);

CREATE TABLE IF NOT EXISTS hr_md_emp_md0003 (
    landscape text, emp_id text, pay_area text, pay_class text, pay_industry text, pay_grade text,
    bpjs_kes_type text, bpjs_pen_type text, bpjs_tk_type text
);

CREATE TABLE IF NOT EXISTS base_cust_ref_ump (
    landscape text, ump_code text, ump_amount text
);

CREATE TABLE IF NOT EXISTS base_cust_ref_jamsostek_pension (
    landscape text, type text, code text, base_wt text, employer_wt text, employee_wt text,
    employer_percentage numeric, employee_percentage numeric,
    max_type text, max_value text, min_type text, min_value text
);

CREATE TABLE IF NOT EXISTS base_cust_ref_emp_office (
    landscape text, emp_area text, emp_subarea text, ump_code text
);

-- The monthly SPT rows, with the keys that Rpt_Product_HR_PY_SPTBulanan selects on.
CREATE TABLE IF NOT EXISTS rpt_spt_bulanan (
    landscape text, companycode text, paygroup text, payperiod text,
    emp_area text, emp_office text, tax_office text,
    bulan text, tahun text, npwp_no text, emp_name text, kode_pajak text, tgi numeric, mt numeric
);

CREATE OR REPLACE FUNCTION Rpt_Product_HR_PY_SPTBulanan(landscape text, companycode text, paygroup text,
    payperiod text, emp_area text, emp_office text, tax_office text)
RETURNS TABLE (bulan text, tahun text, npwp_no text, emp_name text, kode_pajak text, "TGI" numeric, "MT" numeric)
LANGUAGE sql STABLE AS $$
    SELECT r.bulan, r.tahun, r.npwp_no, r.emp_name, r.kode_pajak, r.tgi, r.mt
    FROM rpt_spt_bulanan r
    WHERE r.landscape = $1 AND r.companycode = $2 AND r.paygroup = $3 AND r.payperiod = $4
      AND r.emp_area = $5 AND r.emp_office = $6 AND r.tax_office = $7
$$;

-- The eSPT 2014 rows, with the keys that Rpt_HR_PY_eSPT_2014 selects on.
CREATE TABLE IF NOT EXISTS rpt_espt_2014 (
    landscape text, company_code text, tax_office text, year text,
    employee_status text, payroll_group text, emp_id text,
    masa_pajak text, tahun_pajak text, pembetulan text, nomor_bukti_potong text,
    masa_perolehan_awal text, masa_perolehan_akhir text, npwp text, nik text, nama text, alamat text,
    jenis_kelamin text, status_ptkp text, jumlah_tanggungan text, nama_jabatan text,
    wp_luar_negeri text, kode_negara text, kode_pajak text,
    jumlah_1 numeric, jumlah_2 numeric, jumlah_3 numeric, jumlah_4 numeric, jumlah_5 numeric,
    jumlah_6 numeric, jumlah_7 numeric, jumlah_8 numeric, jumlah_9 numeric, jumlah_10 numeric,
    jumlah_11 numeric, jumlah_12 numeric, jumlah_13 numeric, jumlah_14 numeric, jumlah_15 numeric,
    jumlah_16 numeric, jumlah_17 numeric, jumlah_18 numeric, jumlah_19 numeric, jumlah_20 numeric,
    status_pindah text, npwp_pemotong text, nama_pemotong text, tanggal_bukti_potong text
);

CREATE OR REPLACE FUNCTION Rpt_HR_PY_eSPT_2014(landscape text, company_code text, tax_office text, year text,
    employee_status text, payroll_group text, emp_id_beg text, emp_id_end text)
RETURNS TABLE (masa_pajak text, tahun_pajak text, pembetulan text, nomor_bukti_potong text,
    masa_perolehan_awal text, masa_perolehan_akhir text, npwp text, nik text, nama text, alamat text,
    jenis_kelamin text, status_ptkp text, jumlah_tanggungan text, nama_jabatan text,
    wp_luar_negeri text, kode_negara text, kode_pajak text,
    jumlah_1 numeric, jumlah_2 numeric, jumlah_3 numeric, jumlah_4 numeric, jumlah_5 numeric,
    jumlah_6 numeric, jumlah_7 numeric, jumlah_8 numeric, jumlah_9 numeric, jumlah_10 numeric,
    jumlah_11 numeric, jumlah_12 numeric, jumlah_13 numeric, jumlah_14 numeric, jumlah_15 numeric,
    jumlah_16 numeric, jumlah_17 numeric, jumlah_18 numeric, jumlah_19 numeric, jumlah_20 numeric,
    status_pindah text, npwp_pemotong text, nama_pemotong text, tanggal_bukti_potong text)
LANGUAGE sql STABLE AS $$
    SELECT r.masa_pajak, r.tahun_pajak, r.pembetulan, r.nomor_bukti_potong,
        r.masa_perolehan_awal, r.masa_perolehan_akhir, r.npwp, r.nik, r.nama, r.alamat,
        r.jenis_kelamin, r.status_ptkp, r.jumlah_tanggungan, r.nama_jabatan,
        r.wp_luar_negeri, r.kode_negara, r.kode_pajak,
        r.jumlah_1, r.jumlah_2, r.jumlah_3, r.jumlah_4, r.jumlah_5, r.jumlah_6, r.jumlah_7,
        r.jumlah_8, r.jumlah_9, r.jumlah_10, r.jumlah_11, r.jumlah_12, r.jumlah_13, r.jumlah_14,
        r.jumlah_15, r.jumlah_16, r.jumlah_17, r.jumlah_18, r.jumlah_19, r.jumlah_20,
        r.status_pindah, r.npwp_pemotong, r.nama_pemotong, r.tanggal_bukti_potong
    FROM rpt_espt_2014 r
    WHERE r.landscape = $1 AND r.company_code = $2 AND r.tax_office = $3 AND r.year = $4
      AND r.employee_status = $5 AND r.payroll_group = $6 AND r.emp_id BETWEEN $7 AND $8
    ORDER BY r.emp_id
$$;
