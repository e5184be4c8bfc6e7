-- Stand-in for the call recorder's own database (VCLog): its tables and a few seed rows.
CREATE DATABASE IF NOT EXISTS VCLog;
USE VCLog;
CREATE TABLE IF NOT EXISTS voiceparam (
	voiceid INT NOT NULL PRIMARY KEY,
	VLSvrIP VARCHAR(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS channelparam (
	voiceid INT NOT NULL,
	channelid INT NOT NULL,
	extension VARCHAR(50) NOT NULL,
	PRIMARY KEY (voiceid, channelid)
);
CREATE TABLE IF NOT EXISTS RECORDORIGINALDATA (
	recordreference VARCHAR(50) NOT NULL PRIMARY KEY,
	startrecordtime DATETIME NOT NULL,
	stoprecordtime DATETIME NULL,
	extension VARCHAR(50) NULL,
	channelid INT NULL,
	direction VARCHAR(10) NULL,
	callerid VARCHAR(50) NULL,
	calledid VARCHAR(50) NULL,
	agentid VARCHAR(50) NULL,
	ReservedOne VARCHAR(100) NULL,
	ReservedTwo VARCHAR(100) NULL,
	ReservedThree VARCHAR(100) NULL,
	ReservedFour VARCHAR(100) NULL,
	CustomerID INT NULL,
	inserttime DATETIME NULL
);
INSERT IGNORE INTO voiceparam VALUES (1, '127.0.0.1'), (2, '127.0.0.2');
INSERT IGNORE INTO channelparam VALUES (1, 1, '8001'), (1, 2, '8002'), (1, 3, '8003'), (2, 1, '9001');
