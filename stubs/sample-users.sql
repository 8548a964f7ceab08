-- Sample data for trying the SQL Server stand-in by hand: a users table whose columns are the
-- program's property names (quoted, so that they keep their case). A NULL leaves that property
-- undefined for the user.
CREATE TABLE users (
	"sAMAccountName" varchar(64),
	"CN" varchar(128),
	"givenName" varchar(64),
	"sn" varchar(64),
	"password" varchar(128),
	"Modify" varchar(5),
	"destinationOU" varchar(256),
	"memberOf" varchar(1024)
);
INSERT INTO users VALUES
	('jsmith', 'Smith, John', 'John', 'Smith', 'Secret1!', 'False', NULL, 'CN=Staff,OU=Groups,DC=example,DC=com'),
	('mjones', 'Mary Jones', 'Mary', 'Jones', NULL, 'True', 'OU=Sales,DC=example,DC=com', NULL),
	('pbrown', NULL, 'Paul', 'Brown', 'Secret3!', 'False', NULL, NULL);
