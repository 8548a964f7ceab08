#!/usr/bin/env bash
# Stand-in for Microsoft SQL Server: makes and starts a PostgreSQL server anew in a folder of its
# own, listening on 127.0.0.1 only, with the catalogue that the program reads (sqlserver.sql,
# sysdatabases.sql), a login for the program and the sample database adusers (sample-users.sql).
# Settings: sqlserver.env beside this file. The program reaches it through unixODBC with the
# driver "SQL Server" of odbcinst.ini, which is PostgreSQL's ODBC driver.
set -e
here=$(cd "$(dirname "$0")" && pwd)
. "$here/sqlserver.env"
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
if [ -f "$SQLSERVER_DIR/data/PG_VERSION" ]; then
	as_postgres "$bin/pg_ctl" -D "$SQLSERVER_DIR/data" -m fast stop >/dev/null 2>&1 || true
fi
rm -rf "$SQLSERVER_DIR"
mkdir -p "$SQLSERVER_DIR"
[ "$(id -u)" = 0 ] && chown postgres "$SQLSERVER_DIR"
as_postgres "$bin/initdb" -D "$SQLSERVER_DIR/data" -U postgres --auth-local=trust --auth-host=scram-sha-256 >/dev/null
as_postgres "$bin/pg_ctl" -D "$SQLSERVER_DIR/data" -l "$SQLSERVER_DIR/server.log" -w \
	-o "-c listen_addresses=127.0.0.1 -c port=$SQLSERVER_PORT -c unix_socket_directories=$SQLSERVER_DIR" start >/dev/null
sql() { as_postgres "$bin/psql" -q -v ON_ERROR_STOP=1 -h "$SQLSERVER_DIR" -p "$SQLSERVER_PORT" -U postgres "$@"; }
sql -d template1 < "$here/sqlserver.sql"
sql -d postgres -v user="$SQLSERVER_USER" -v password="$SQLSERVER_PASSWORD" <<'SQL'
CREATE ROLE :"user" LOGIN PASSWORD :'password';
CREATE DATABASE master;
CREATE DATABASE adusers OWNER :"user";
SQL
sql -d master < "$here/sysdatabases.sql"
PGPASSWORD="$SQLSERVER_PASSWORD" "$bin/psql" -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$SQLSERVER_PORT" -U "$SQLSERVER_USER" -d adusers < "$here/sample-users.sql"
echo "SQL Server stand-in: PostgreSQL on 127.0.0.1:$SQLSERVER_PORT, login $SQLSERVER_USER, database adusers"
