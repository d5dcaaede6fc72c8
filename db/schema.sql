CREATE DATABASE IF NOT EXISTS crm CHARACTER SET utf8mb4;
USE crm;

CREATE TABLE IF NOT EXISTS tbUserMaster (
  UserID INT AUTO_INCREMENT PRIMARY KEY,
  UserName VARCHAR(50) NOT NULL UNIQUE,
  Password VARCHAR(50) NOT NULL,
  PasswordSalt VARCHAR(50) NOT NULL,
  UserRole VARCHAR(20) NOT NULL
);
INSERT IGNORE INTO tbUserMaster (UserID, UserName, Password, PasswordSalt, UserRole)
  VALUES (1, 'admin', 'eyi3FFuMptL2d3QVkRV9YDbmy7vlNmpymhjIDtRYu3Q=', 'd632BJxHaDTU7r8tRzEDCQ==', 'Admin');

CREATE TABLE IF NOT EXISTS tbCustMaster (
  CustID INT AUTO_INCREMENT PRIMARY KEY,
  CustNm VARCHAR(100) NOT NULL,
  CustAddress VARCHAR(250),
  CustPhone VARCHAR(20),
  CustEmail VARCHAR(100),
  CustContactPerson VARCHAR(100)
);

CREATE TABLE IF NOT EXISTS tbJob (
  CustID INT NOT NULL,
  Status VARCHAR(30) NOT NULL
);

CREATE TABLE IF NOT EXISTS tbAuditTrail (
  AuditID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT,
  AuditDateTime VARCHAR(20),
  ActionCategory INT,
  RecordID INT,
  TableName VARCHAR(150),
  ActionComment INT,
  Status VARCHAR(20)
);

DROP PROCEDURE IF EXISTS sp_tbCustMaster;
DELIMITER //
CREATE PROCEDURE sp_tbCustMaster(IN flag INT, IN CustID INT, IN CustNm VARCHAR(100), IN CustAddress VARCHAR(250),
  IN CustPhone VARCHAR(20), IN CustEmail VARCHAR(100), IN CustContactPerson VARCHAR(100),
  OUT ResultId INT, OUT OutParaID INT, OUT OutParaTable VARCHAR(150))
BEGIN
  SET OutParaTable = 'tbCustMaster';
  IF flag = 1 THEN
    IF EXISTS (SELECT 1 FROM tbCustMaster c WHERE c.CustNm = CustNm) THEN
      SET ResultId = 2;
    ELSE
      INSERT INTO tbCustMaster (CustNm, CustAddress, CustPhone, CustEmail, CustContactPerson)
        VALUES (CustNm, CustAddress, CustPhone, CustEmail, CustContactPerson);
      SET ResultId = 1, OutParaID = LAST_INSERT_ID();
    END IF;
  ELSEIF flag = 2 THEN
    SELECT * FROM tbCustMaster;
  ELSEIF flag = 3 THEN
    SELECT c.*, IFNULL(j.Status, '') AS Status FROM tbCustMaster c LEFT JOIN tbJob j ON j.CustID = c.CustID
      WHERE c.CustID = CustID;
  ELSEIF flag = 4 THEN
    UPDATE tbCustMaster c SET c.CustNm = CustNm, c.CustAddress = CustAddress, c.CustPhone = CustPhone,
      c.CustEmail = CustEmail, c.CustContactPerson = CustContactPerson WHERE c.CustID = CustID;
    SET ResultId = 1, OutParaID = CustID;
  ELSEIF flag = 5 THEN
    IF EXISTS (SELECT 1 FROM tbJob j WHERE j.CustID = CustID) THEN
      SET ResultId = 1;
    ELSE
      DELETE c FROM tbCustMaster c WHERE c.CustID = CustID;
      SET ResultId = 0, OutParaID = CustID;
    END IF;
  END IF;
END //
DELIMITER ;
