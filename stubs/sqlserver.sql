-- Stand-in for SQL Server's catalogue, loaded into template1 so that every database made later
-- has it: sysobjects (name, uid, type 'U' for each user table) and user_name(uid), computed from
-- PostgreSQL's own catalogue.
CREATE VIEW sysobjects AS
	SELECT c.relname::varchar(128) AS name, c.relowner::integer AS uid,
		(CASE c.relkind WHEN 'r' THEN 'U' ELSE 'V' END)::varchar(2) AS type
	FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
	WHERE c.relkind IN ('r', 'v') AND n.nspname NOT IN ('pg_catalog', 'information_schema');
CREATE FUNCTION user_name(integer) RETURNS varchar(128)
	AS 'SELECT rolname::varchar(128) FROM pg_roles WHERE oid = $1::oid' LANGUAGE sql STABLE;
GRANT SELECT ON sysobjects TO PUBLIC;
