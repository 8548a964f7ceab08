-- Stand-in for SQL Server's sysdatabases, loaded into the database named master: the name of
-- each database on the server that takes connections.
CREATE VIEW sysdatabases AS
	SELECT datname::varchar(128) AS name FROM pg_database WHERE datallowconn AND NOT datistemplate;
GRANT SELECT ON sysdatabases TO PUBLIC;
