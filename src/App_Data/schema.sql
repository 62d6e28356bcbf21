-- The specimen master's database: its tables, a few test types and the procedures the page calls.
-- Loading it again keeps the data that is there.
CREATE DATABASE IF NOT EXISTS lims;
CREATE USER IF NOT EXISTS 'lims'@'localhost' IDENTIFIED BY 'lims';
GRANT ALL ON lims.* TO 'lims'@'localhost';
USE lims;

CREATE TABLE IF NOT EXISTS tbTestTypeMaster (
    TestTypeId INT AUTO_INCREMENT PRIMARY KEY,
    TestTypeNm VARCHAR(100) NOT NULL
);
INSERT IGNORE INTO tbTestTypeMaster (TestTypeId, TestTypeNm) VALUES (1, 'Tensile'), (2, 'Bend'), (3, 'Impact'), (4, 'Hardness');

CREATE TABLE IF NOT EXISTS tbSpecimenMaster (
    SpecimenId INT AUTO_INCREMENT PRIMARY KEY,
    SpecimenNm VARCHAR(100) NOT NULL,
    SpecimenDesc VARCHAR(500),
    TestType INT REFERENCES tbTestTypeMaster (TestTypeId),
    InputType VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS tbAuditTrail (
    AuditId INT AUTO_INCREMENT PRIMARY KEY,
    UserId INT,
    AuditTime VARCHAR(20),
    ActionCategory INT,
    RecordId INT,
    Operation VARCHAR(150),
    ActionComment INT,
    Status VARCHAR(50)
);

DELIMITER //
-- The parameters have the columns' names, so a column is always named through its table's alias.
CREATE OR REPLACE PROCEDURE sp_tbSpecimenMaster(IN flag INT, IN SpecimenId INT, IN SpecimenNm VARCHAR(100),
    IN SpecimenDesc VARCHAR(500), IN TestType INT, IN InputType VARCHAR(50),
    OUT ResultId INT, OUT OutParaID INT, OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 1 THEN
        IF EXISTS (SELECT 1 FROM tbSpecimenMaster s WHERE s.SpecimenNm = SpecimenNm) THEN
            SET ResultId = 2;
        ELSE
            INSERT INTO tbSpecimenMaster (SpecimenNm, SpecimenDesc, TestType, InputType)
            VALUES (SpecimenNm, SpecimenDesc, TestType, InputType);
            SET ResultId = 1, OutParaID = LAST_INSERT_ID(), OutParaTable = 'tbSpecimenMaster';
        END IF;
    ELSEIF flag = 2 THEN
        SELECT s.SpecimenId, s.SpecimenNm, s.SpecimenDesc, t.TestTypeNm, s.InputType
        FROM tbSpecimenMaster s LEFT JOIN tbTestTypeMaster t ON t.TestTypeId = s.TestType
        ORDER BY s.SpecimenId;
    ELSEIF flag = 3 THEN
        SELECT s.SpecimenNm, s.TestType, s.SpecimenDesc, s.InputType FROM tbSpecimenMaster s WHERE s.SpecimenId = SpecimenId;
    ELSEIF flag = 4 THEN
        BEGIN
            -- 1451: a row of another table still references the specimen.
            DECLARE EXIT HANDLER FOR 1451 SET ResultId = 1;
            DELETE s FROM tbSpecimenMaster s WHERE s.SpecimenId = SpecimenId;
            SET ResultId = 0, OutParaID = SpecimenId, OutParaTable = 'tbSpecimenMaster';
        END;
    ELSEIF flag = 5 THEN
        IF EXISTS (SELECT 1 FROM tbSpecimenMaster s WHERE s.SpecimenNm = SpecimenNm AND s.SpecimenId <> SpecimenId) THEN
            SET ResultId = 2;
        ELSE
            UPDATE tbSpecimenMaster s
            SET s.SpecimenNm = SpecimenNm, s.SpecimenDesc = SpecimenDesc, s.TestType = TestType, s.InputType = InputType
            WHERE s.SpecimenId = SpecimenId;
            SET ResultId = 1, OutParaID = SpecimenId, OutParaTable = 'tbSpecimenMaster';
        END IF;
    END IF;
END //

-- Only the list (flag 2) is called by the pages here.
CREATE OR REPLACE PROCEDURE sp_tbTestTypeMaster(IN flag INT, IN TestTypeId INT, IN TestCatID INT, IN TestTypeNm VARCHAR(100),
    IN TestTypeDescription VARCHAR(500), IN Observation VARCHAR(500),
    OUT ResultId INT, OUT OutParaID INT, OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 2 THEN
        SELECT t.TestTypeId, t.TestTypeNm FROM tbTestTypeMaster t ORDER BY t.TestTypeId;
    END IF;
END //
DELIMITER ;
