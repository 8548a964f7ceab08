#!/usr/bin/env bash
# Builds AD_Users and runs its tests or starts it, with the stand-ins of stubs/ (see README.md).
#   ./run.sh test           installs what is missing, builds, runs all tests under Xvfb
#   ./run.sh start [ARGS]   installs what is missing, builds, starts the program with ARGS
set -e
top=$(cd "$(dirname "$0")" && pwd)
mode=$1
shift || true
packages="mono-complete xvfb xauth postgresql unixodbc odbc-postgresql"
[ "$mode" = start ] && packages="$packages xchm"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi
set -a
. "$top/stubs/sqlserver.env"
set +a
export ODBCSYSINI="$top/stubs" ODBCINI="$top/stubs/odbc.ini" PGPORT="$SQLSERVER_PORT" MONO_IOMAP=all
export LD_LIBRARY_PATH="$(dirname "$(dpkg -L odbc-postgresql | grep -m 1 'psqlodbcw\.so$')")${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
bash "$top/stubs/sqlserver.sh"
bash "$top/stubs/printer.sh"
case "$mode" in
test)
	dotnet build "$top/tests/AD_Users.Tests"
	# The tests run with a home folder of their own, where Mono keeps the registry they write.
	home=$(mktemp -d)
	HOME="$home" xvfb-run -a dotnet test --no-build "$top/tests/AD_Users.Tests"
	;;
start)
	dotnet build -c Release "$top/src/AD_Users"
	export MONO_HELP_VIEWER=xchm PATH="$top/stubs:$PATH"
	cd "$top/src/AD_Users/bin/Release/net48"
	if [ -z "$DISPLAY" ]; then
		exec xvfb-run -a -s "-screen 0 1280x1024x24" mono AD_Users.exe "$@"
	fi
	exec mono AD_Users.exe "$@"
	;;
*)
	echo "usage: $0 test | start [ARGS]" >&2
	exit 2
	;;
esac
