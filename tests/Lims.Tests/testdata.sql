-- A few rows for the tests' database (loaded after the schema at every test run).
REPLACE INTO tbCustMaster VALUES (1, 'Acme Metals', 'Pune', '020-5550', 'lab@acme.test', 'R. Rao');
REPLACE INTO tbChallanMaster VALUES (1, '2026-12-01 10:30:00', 1, 'C-77', '2026-11-30 00:00:00', 'Bars', '2026-12-10 00:00:00', 1, 2, 'High');
REPLACE INTO tbChallanItem VALUES (1, 1, 'Round bar', '12 mm', 2, 0, 'IS 2062', 'E250', 'Received');
REPLACE INTO tbSpecification VALUES (1, 'IS 2062', 'Structural steel'), (2, 'IS 1786', 'Rebar'), (3, 'ASTM A36', 'Plate');
REPLACE INTO tbGradeMaster VALUES (1, 1, 1, 'E250', 'Grade E250', 1, 'Tensile'), (1, 1, 1, 'E250', 'Grade E250', 2, 'Yield'),
    (2, 2, 1, 'Fe500', 'Grade Fe500', 1, 'Tensile');
REPLACE INTO tbSampleTestDetails VALUES (1, 1, 1, 1, 1, '410', ''), (1, 1, 2, 1, 1, '', '');
