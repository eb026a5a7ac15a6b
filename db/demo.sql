-- Demo data: a reporting (ZORO) branch and a child branch, their returns for 2019-20, sections, payees and challans.

INSERT INTO companybranch (branchid, branchcode, branchname, parentbranchid, iszoro, glcode) VALUES
    (1, 'ZO001', 'Zonal Office', NULL, true, '12345'),
    (2, 'BR002', 'Market Branch', 1, false, '12346');
SELECT setval('companybranch_branchid_seq', 2);

INSERT INTO users (userid, loginname, issuperadmin, isbranchadmin, isactive) VALUES
    (1, 'admin', false, true, true),
    (2, 'clerk', false, false, true);
SELECT setval('users_userid_seq', 2);

INSERT INTO userrights (userid, screen, action, allowed)
SELECT u.userid, s.screen, a.action, u.userid = 1
FROM users u, (VALUES ('F24QDed'), ('F26QDed'), ('F27QDed'), ('F27EQDed')) s(screen), (VALUES ('Save'), ('Delete')) a(action);

INSERT INTO userfeatures (userid, featurename, isassigned)
SELECT u.userid, f.name, true FROM users u, (VALUES ('FORM24Q'), ('FORM26Q'), ('FORM27Q'), ('FORM27EQ')) f(name);

INSERT INTO defaultsettings (roundoff, enablereference, lockedmonths, auditcodes)
VALUES ('None', true, '', 'µDEDNAMEUPDµDEDDETAILUPDµDEDCHADELµDEDDELµ');

INSERT INTO deductor (branchid, formtype, quarter, categorycode)
SELECT b.branchid, f, q, 'K' FROM companybranch b, generate_series(1, 4) f, generate_series(1, 4) q;

INSERT INTO taxsection (sectionid, formtype, sectionname, shortdesc, taxname, description, taxrate) VALUES
    (1, 1, '192', '', '92A', 'Salary to government employees', 0),
    (2, 1, '192B', '', '92B', 'Salary to other employees', 0),
    (3, 2, '194A', 'Interest', '94A', 'Interest other than interest on securities', 10),
    (4, 2, '194C', 'Contractor', '94C', 'Payment to contractors', 2),
    (5, 2, '194H', 'Commission', '94H', 'Commission or brokerage', 5),
    (6, 2, '194I', 'Rent', '94I', 'Rent', 10),
    (7, 2, '194J', 'Professional', '94J', 'Fees for professional or technical services', 10),
    (8, 2, '194N', 'Cash', '94N', 'Cash withdrawal', 2),
    (20, 3, '195', 'Non-resident', '195', 'Other sums payable to a non-resident', 20),
    (21, 3, '194LC', 'Interest', '4LC', 'Interest from an Indian company', 5),
    (30, 4, '206CE', 'Scrap', '6CE', 'Scrap', 1),
    (31, 4, '206CR', 'Goods', '6CR', 'Sale of goods', 0.1);

INSERT INTO bglcode (bglcodeid, formtype, bglcode, sectionid, description) VALUES
    (1, 2, '40101', 3, 'Interest paid on deposits'),
    (2, 2, '40201', 4, 'Contract payments'),
    (3, 3, '40301', 20, 'Payments to non-residents');
SELECT setval('bglcode_bglcodeid_seq', 3);

INSERT INTO country (countrycode, countryname) VALUES (1, 'UNITED STATES'), (2, 'UNITED KINGDOM'), (3, 'SINGAPORE');
INSERT INTO remittance (id, particulars) VALUES (1, 'INTEREST'), (2, 'DIVIDEND'), (3, 'FEES FOR TECHNICAL SERVICES');

INSERT INTO deductee (deducteeid, branchid, serialno, name, pan, isemployee, employmentfrom, employmentto, custreferenceno, accountno, ifsccode, bankname, bankbranch) VALUES
    (1, 1, 1, 'Asha Verma', 'ABCPV1234F', true, '2019-04-01', '2020-03-31', 'C0001', '1000100001', 'BANK0000001', 'State Bank', 'Fort'),
    (2, 1, 2, 'Ravi Kumar', 'BCDPK2345G', false, NULL, NULL, 'C0002', '1000100002', 'BANK0000001', 'State Bank', 'Fort'),
    (3, 1, 3, 'Meena Traders', 'PANNOTAVBL', false, NULL, NULL, 'C0003', '1000100003', 'BANK0000002', 'City Bank', 'Dadar'),
    (4, 1, 4, 'Global Consultants', 'CDEFG3456H', false, NULL, NULL, 'C0004', '', '', '', ''),
    (5, 2, 1, 'Suresh Patel', 'DEFPP4567J', false, NULL, NULL, 'C0005', '1000200001', 'BANK0000003', 'Union Bank', 'Andheri');
SELECT setval('deductee_deducteeid_seq', 5);

INSERT INTO challan (challanid, branchid, formtype, quarter, sectionid, serialno, challanno, bsrcode, paiddate, incometax, surcharge, educationcess, totalamount) VALUES
    (1, 1, 2, 1, 3, 1, '00501', '0510001', '2019-06-07', 5000, 0, 0, 5000),
    (2, 1, 2, 1, 4, 2, '00502', '0510001', '2019-06-07', 2000, 0, 0, 2000),
    (3, 1, 1, 1, 2, 1, '00503', '0510001', '2019-06-07', 10000, 0, 400, 10400);
SELECT setval('challan_challanid_seq', 3);

INSERT INTO deduction (deductionid, partpaymentid, branchid, formtype, quarter, serialno, deducteeid, sectionid, paymentmade, paymentdate,
                       incometaxrate, incometax, taxdeductedrate, taxdeducted, deducteddate, originalpaymentmade, originalincometax, originaltaxdeducted, referenceno) VALUES
    (1, 1, 1, 2, 1, 1, 2, 3, 20000, '2019-05-10', 10, 2000, 10, 2000, '2019-05-10', 20000, 2000, 2000, 'R-1001'),
    (2, 2, 1, 2, 1, 2, 3, 4, 50000, '2019-05-20', 20, 10000, 20, 10000, '2019-05-20', 50000, 10000, 10000, 'R-1002'),
    (3, 3, 1, 1, 1, 1, 1, 2, 100000, '2019-05-31', 0, 10000, 0, 10400, '2019-05-31', 100000, 10000, 10400, '');
SELECT setval('deduction_deductionid_seq', 3);

INSERT INTO challandeductionlink (challanid, deductionid, branchid) VALUES (1, 1, 1);

-- 26Q, quarter 2: twelve deductions of the zonal office (more than one page of the list, 10 rows) and one of the
-- market branch; Kiran D'Souza has no PAN but a PAN reference number.
INSERT INTO deductee (deducteeid, branchid, serialno, name, pan, panreference) VALUES (601, 1, 5, 'Kiran D''Souza', 'PANAPPLIED', 'PR0601');
SELECT setval('deductee_deducteeid_seq', (SELECT max(deducteeid) FROM deductee));
INSERT INTO deduction (deductionid, partpaymentid, branchid, rtbranchid, formtype, quarter, serialno, deducteeid, sectionid, paymentmade, paymentdate,
                       incometaxrate, incometax, taxdeductedrate, taxdeducted, deducteddate, originalpaymentmade, originalincometax, originaltaxdeducted, referenceno)
SELECT 600 + n, 600 + n, 1, 1, 2, 2, n, (ARRAY[2, 3, 4, 601])[n % 4 + 1], (ARRAY[3, 4, 7])[n % 3 + 1], 1000 * n, date '2019-07-01' + n,
       10, 100 * n, 10, 100 * n, date '2019-07-01' + n, 1000 * n, 100 * n, 100 * n, 'R-2' || lpad(n::text, 3, '0')
FROM generate_series(1, 12) n
UNION ALL SELECT 613, 613, 2, 2, 2, 2, 1, 5, 3, 7000, '2019-08-15', 10, 700, 10, 700, '2019-08-15', 7000, 700, 700, 'R-2101';
SELECT setval('deduction_deductionid_seq', (SELECT max(deductionid) FROM deduction));

-- Branch inputs: payments that BR002 reported to its reporting branch ZO001 for 26Q (the last one deleted by the branch),
-- and the contract of Global Consultants for 194C under its lower-deduction certificate.
UPDATE deductee SET taxrate = 1, taxratelimit = 100000 WHERE deducteeid = 4;
INSERT INTO certdetail (certdetailid, deducteeid, sectionid, certno, validfrom, validto) VALUES (1, 4, 4, 'LDC1900004', '2019-05-01', '2020-03-31');
SELECT setval('certdetail_certdetailid_seq', 1);

INSERT INTO reportpayment (reportpaymentid, branchid, frombranchid, formtype, deducteeid, sectionid, bglcodeid, billnumber, billdate,
                           paymentamount, excludeservicetax, servicetax, thresholdlimit, createdon, isdeleted) VALUES
    (1, 1, 2, 2, 2, 3, 1, 'INV-2001', '2019-06-03', 12000, 12000, 0, 5000, '2019-06-05', false),
    (2, 1, 2, 2, 4, 4, 2, 'INV-2002', '2019-06-10', 50000, 50000, 0, 30000, '2019-06-12', false),
    (3, 1, 2, 2, 3, 4, 2, 'INV-2003', '2019-06-18', 8000, 8000, 0, 30000, '2019-06-20', false),
    (4, 1, 2, 2, 2, 3, 1, 'INV-1999', '2019-05-28', 3000, 3000, 0, 5000, '2019-05-30', true);
SELECT setval('reportpayment_reportpaymentid_seq', 4);
