-- The application's tables and stored procedures, for MariaDB (reached through the SQL Server stand-in).
-- Loaded by lims.sh at every start: it keeps the data that is there.
-- Each procedure takes the parameters that WebService passes, in that order, and handles the flags it passes.
-- Inside a procedure a parameter hides the column of the same name, so columns are qualified with an alias.

CREATE TABLE IF NOT EXISTS tbCustMaster (
    CustID INT AUTO_INCREMENT PRIMARY KEY,
    CustNm VARCHAR(100) NOT NULL,
    CustAddress VARCHAR(200),
    CustPhone VARCHAR(50),
    CustEmail VARCHAR(100),
    CustContactPerson VARCHAR(100)
);

CREATE TABLE IF NOT EXISTS tbChallanMaster (
    ChallanID INT AUTO_INCREMENT PRIMARY KEY,
    ChallanDate DATETIME,
    CustID INT,
    Cust_Challanno VARCHAR(50),
    Cust_ChallanDate DATETIME,
    Challan_Description VARCHAR(200),
    ReportDeliveryDate DATETIME,
    ReceivedBy INT,
    ReviewedBy INT,
    Priority VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS tbChallanItem (
    ItemID INT AUTO_INCREMENT PRIMARY KEY,
    ChallanID INT,
    ItemNm VARCHAR(100),
    ItemDescription VARCHAR(200),
    Qty INT,
    Returnable INT,
    Specification VARCHAR(100),
    Grade VARCHAR(50),
    Status VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS tbSpecification (
    SpecID INT AUTO_INCREMENT PRIMARY KEY,
    SpecNm VARCHAR(100) NOT NULL,
    SpecDescription VARCHAR(200)
);

-- One row for each parameter of a grade of a specification: these are the grade's default parameters.
CREATE TABLE IF NOT EXISTS tbGradeMaster (
    GradeID INT NOT NULL,
    SpecID INT NOT NULL,
    TestTypeID INT,
    GradeCode VARCHAR(50) NOT NULL,
    GradeDescription VARCHAR(200),
    ParaID INT NOT NULL,
    ParaName VARCHAR(100) NOT NULL,
    PRIMARY KEY (GradeID, ParaID)
);

CREATE TABLE IF NOT EXISTS tbSampleTestDetails (
    TestID INT NOT NULL,
    ItemID INT NOT NULL,
    ParaID INT NOT NULL,
    TestTypeID INT,
    SampleIterationNo INT NOT NULL,
    Result VARCHAR(50),
    Remark VARCHAR(200),
    PRIMARY KEY (TestID, ItemID, ParaID, SampleIterationNo)
);

CREATE TABLE IF NOT EXISTS tbAuditLog (
    LogID INT AUTO_INCREMENT PRIMARY KEY,
    UserID INT,
    LogDateTime DATETIME,
    LogCatID INT,
    EntityID INT,
    EntityName VARCHAR(200),
    Comments INT,
    Status VARCHAR(50)
);

DELIMITER //

-- 3: the customer with CustID.
CREATE OR REPLACE PROCEDURE sp_tbCustMaster(IN flag INT, IN CustID INT, IN CustNm VARCHAR(100),
    IN CustAddress VARCHAR(200), IN CustPhone VARCHAR(50), IN CustEmail VARCHAR(100),
    IN CustContactPerson VARCHAR(100), OUT ResultId INT, OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 3 THEN
        SELECT c.* FROM tbCustMaster c WHERE c.CustID = CustID;
    END IF;
END //

-- 3: the challan with ChallanID. CustID arrives as text ('').
CREATE OR REPLACE PROCEDURE sp_tbChallanMaster(IN flag INT, IN ChallanID INT, IN ChallanDate DATETIME,
    IN CustID VARCHAR(20), IN Cust_Challanno VARCHAR(50), IN Cust_ChallanDate DATETIME,
    IN Challan_Description VARCHAR(200), IN ReportDeliveryDate DATETIME, IN ReceivedBy INT, IN ReviewedBy INT,
    IN Priority VARCHAR(20), OUT ResultId INT, OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 3 THEN
        SELECT m.* FROM tbChallanMaster m WHERE m.ChallanID = ChallanID;
    END IF;
END //

-- 5: the challan item with ItemID.
CREATE OR REPLACE PROCEDURE sp_tbChallanItem(IN flag INT, IN ItemID INT, IN ChallanID INT, IN ItemNm VARCHAR(100),
    IN ItemDescription VARCHAR(200), IN Qty INT, IN Returnable INT, IN Specification VARCHAR(100),
    IN Grade VARCHAR(50), IN Status VARCHAR(20), OUT ResultId INT, OUT OutParaID VARCHAR(150),
    OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 5 THEN
        SELECT i.* FROM tbChallanItem i WHERE i.ItemID = ItemID;
    END IF;
END //

-- 2: the specifications whose name starts with SpecNm, at most SpecID of them; 8: the SpecID of the one named SpecNm.
CREATE OR REPLACE PROCEDURE sp_tbSpecification(IN flag INT, IN SpecID INT, IN SpecNm VARCHAR(100),
    IN SpecDescription VARCHAR(200), OUT ResultId INT, OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 2 THEN
        SELECT s.SpecID, s.SpecNm FROM tbSpecification s WHERE s.SpecNm LIKE CONCAT(SpecNm, '%')
        ORDER BY s.SpecNm LIMIT SpecID;
    ELSEIF flag = 8 THEN
        SELECT s.SpecID FROM tbSpecification s WHERE s.SpecNm = SpecNm;
    END IF;
END //

-- 12: the parameters of the grade with GradeCode for SpecID; 19: those of them named GradeDescription.
CREATE OR REPLACE PROCEDURE sp_tbGradeMaster(IN flag INT, IN GradeID INT, IN SpecID INT, IN TestTypeID INT,
    IN GradeCode VARCHAR(50), IN GradeDescription VARCHAR(200), OUT ResultId INT, OUT OutParaID VARCHAR(150),
    OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 12 OR flag = 19 THEN
        SELECT g.* FROM tbGradeMaster g
        WHERE g.SpecID = SpecID AND g.GradeCode = GradeCode AND (flag = 12 OR g.ParaName = GradeDescription)
        ORDER BY g.ParaID;
    END IF;
END //

-- 20: the ParaID of the result entered for TestID and ItemID on the parameter named Remark.
CREATE OR REPLACE PROCEDURE sp_tbSampleTestDetails(IN flag INT, IN TestID INT, IN ItemID INT, IN ParaID INT,
    IN TestTypeID INT, IN SampleIterationNo INT, IN Result VARCHAR(50), IN Remark VARCHAR(200), OUT ResultId INT,
    OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 20 THEN
        SELECT DISTINCT d.ParaID FROM tbSampleTestDetails d JOIN tbGradeMaster g ON g.ParaID = d.ParaID
        WHERE d.TestID = TestID AND d.ItemID = ItemID AND g.ParaName = Remark AND d.Result <> '';
    END IF;
END //

DELIMITER ;
