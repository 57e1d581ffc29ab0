-- The rows that sample.json needs, in landscape DEMO: one employee, E001, for December 2015.
-- Load after stubs/db.sh; loading again replaces them.
DELETE FROM hr_cu_prod_0001 WHERE landscape = 'DEMO';
DELETE FROM hr_cu_prod_0002 WHERE landscape = 'DEMO';
DELETE FROM hr_cu0300 WHERE landscape = 'DEMO';
DELETE FROM hr_md_emp_md0002 WHERE landscape = 'DEMO';
DELETE FROM hr_md_emp_md0003 WHERE landscape = 'DEMO';
DELETE FROM base_cust_ref_ump WHERE landscape = 'DEMO';
DELETE FROM base_cust_ref_jamsostek_pension WHERE landscape = 'DEMO';
DELETE FROM base_cust_ref_emp_office WHERE landscape = 'DEMO';
DELETE FROM rpt_spt_bulanan WHERE landscape = 'DEMO';
DELETE FROM rpt_espt_2014 WHERE landscape = 'DEMO';

INSERT INTO hr_cu0300 (landscape, code, description, valuation, prorate1, prorate_type, prorate_method) VALUES
    ('DEMO', '1000', 'Gaji Pokok', 'A', 'Y', 'WD', 'M'),
    ('DEMO', 'OT_A', 'Lembur malam', 'A', 'N', NULL, NULL),
    ('DEMO', 'OT_B', 'Lembur pagi', 'A', 'N', NULL, NULL),
    ('DEMO', 'OT_DUR', 'Lembur per jam', 'A', 'N', NULL, NULL),
    ('DEMO', 'KES_ER', 'BPJS Kesehatan perusahaan', 'A', 'Y', 'WD', 'M'),
    ('DEMO', 'KES_EE', 'BPJS Kesehatan karyawan', 'D', 'Y', 'WD', 'M'),
    ('DEMO', 'JP_ER', 'Jaminan Pensiun perusahaan', 'A', 'Y', 'WD', 'M'),
    ('DEMO', 'JP_EE', 'Jaminan Pensiun karyawan', 'D', 'Y', 'WD', 'M'),
    ('DEMO', 'JHT_ER', 'JHT perusahaan', 'A', 'Y', 'WD', 'M'),
    ('DEMO', 'JHT_EE', 'JHT karyawan', 'D', 'Y', 'WD', 'M'),
    ('DEMO', 'JKK_ER', 'JKK perusahaan', 'A', 'Y', 'WD', 'M');

INSERT INTO hr_md_emp_md0002 (landscape, emp_id, employee_status, employee_subtype, employee_type, employee_area, employee_office) VALUES
    ('DEMO', 'E001', '1', 'P', 'T', 'JKT', 'JKT01');
INSERT INTO hr_md_emp_md0003 (landscape, emp_id, pay_area, pay_class, pay_industry, pay_grade, bpjs_kes_type, bpjs_pen_type, bpjs_tk_type) VALUES
    ('DEMO', 'E001', 'PA1', 'PC1', 'PI1', '05', 'KES', 'PEN', 'TK');

INSERT INTO hr_cu_prod_0001 (landscape, seq, start_date, end_date, emp_status, emp_subtype, emp_type, pay_area, pay_class, pay_type,
    pay_grade_min, pay_grade_max, wstype, daytype, overtime_type, time_start, time_end, wt_generated) VALUES
    ('DEMO', '1', '20150101', '20151231', '*', '*', '*', '*', '*', '*', '01', '09', 'N', 'WD', 'A', '1900', NULL, 'OT_A'),
    ('DEMO', '2', '20150101', '20151231', '*', '*', '*', '*', '*', '*', '*', '*', 'N', 'WD', 'B', NULL, '0700', 'OT_B');

INSERT INTO hr_cu_prod_0002 (landscape, start_date, end_date, emp_status, emp_subtype, emp_type, pay_area, pay_class, pay_type,
    pay_grade_min, pay_grade_max, wstype, daytype, overtime_type, minimal_duration, repeatable, repeatable_duration, wt_generated) VALUES
    ('DEMO', '20150101', '20151231', '1', '*', '*', 'PA1', '*', '*', '*', '*', 'N', 'WD', 'A', 2, 1, 1, 'OT_DUR');

INSERT INTO base_cust_ref_ump (landscape, ump_code, ump_amount) VALUES ('DEMO', 'UMP_JKT', '3100000');
INSERT INTO base_cust_ref_emp_office (landscape, emp_area, emp_subarea, ump_code) VALUES ('DEMO', 'JKT', 'JKT01', 'UMP_JKT');

INSERT INTO base_cust_ref_jamsostek_pension (landscape, type, code, base_wt, employer_wt, employee_wt,
    employer_percentage, employee_percentage, max_type, max_value, min_type, min_value) VALUES
    ('DEMO', 'KES', 'KES', '1000', 'KES_ER', 'KES_EE', 4, 1, 'FIXED', '8000000', 'UMP', NULL),
    ('DEMO', 'PEN', 'JP', '1000', 'JP_ER', 'JP_EE', 2, 1, 'FIXED', '7703500', 'UMP', NULL),
    ('DEMO', 'TK', 'JHT', '1000', 'JHT_ER', 'JHT_EE', 3.7, 2, NULL, NULL, 'UMP', NULL),
    ('DEMO', 'TK', 'JKK', '1000', 'JKK_ER', NULL, 0.24, NULL, NULL, NULL, 'UMP', NULL);

INSERT INTO rpt_spt_bulanan (landscape, companycode, paygroup, payperiod, emp_area, emp_office, tax_office,
    bulan, tahun, npwp_no, emp_name, kode_pajak, tgi, mt) VALUES
    ('DEMO', 'C01', 'PG1', '201512', 'JKT', 'JKT01', 'KPP01', '12', '2015', '012345678901000', 'Budi Santoso', '21-100-01', 12000000, 450000),
    ('DEMO', 'C01', 'PG1', '201511', 'JKT', 'JKT01', 'KPP01', '11', '2015', '012345678901000', 'Budi Santoso', '21-100-01', 12000000, 450000);

INSERT INTO rpt_espt_2014 VALUES
    ('DEMO', 'C01', 'KPP01', '2015', '1', 'PG1', 'E001',
     '12', '2015', '0', '1.1-12.15-0000001', '01', '12', '012345678901000', '3171000000000001', 'Budi Santoso',
     'Jl. Sudirman 1, Jakarta', 'M', 'K', '1', 'Staff', 'N', '', '21-100-01',
     144000000, 0, 0, 0, 0, 0, 0, 144000000, 2000000, 3600000, 5600000, 138400000, 0, 138400000, 58500000,
     79900000, 6985000, 0, 6985000, 6985000,
     '', '019876543210000', 'PT Contoh Indonesia', '31-12-2015');
