#!/usr/bin/env bash
# STN7's two commands (see README.md):
#   ./stn7.sh test    install what is missing, start the database, build and run the tests
#   ./stn7.sh start   start the database if needed and run the station logger on plc/
set -euo pipefail
cd "$(dirname "$0")"
exe=src/STN7/bin/Debug/net48/STN7.exe
runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
data=$PWD/.mariadb
pw=$(grep -o 'Pwd=[^;]*' src/STN7/Mysqlutils.cs | cut -d= -f2)

db() { mariadb -uroot -p"$pw" -h127.0.0.1 -P3306 "$@"; }

# A server that already answers with Mysqlutils' account is reused; else one is started on a
# private data folder, whose root account gets that password when the folder is made.
database() {
	if ! db -e 'SELECT 1' >/dev/null 2>&1; then
		local fresh=
		if [ ! -d "$data/mysql" ]; then
			mariadb-install-db --no-defaults --user="$(id -un)" --datadir="$data" --auth-root-authentication-method=normal >/dev/null
			fresh=1
		fi
		nohup mariadbd --no-defaults --user="$(id -un)" --datadir="$data" --socket="$data/mysqld.sock" \
			--pid-file="$data/mysqld.pid" --port=3306 --bind-address=127.0.0.1 >"$data/server.log" 2>&1 &
		for _ in $(seq 60); do
			mariadb-admin --no-defaults --socket="$data/mysqld.sock" ping >/dev/null 2>&1 && break
			sleep 1
		done
		[ -z "$fresh" ] || mariadb --no-defaults -uroot --socket="$data/mysqld.sock" -e "ALTER USER root@localhost IDENTIFIED BY '$pw'"
	fi
	db < src/STN7/db1.sql
}

case "${1:-}" in
test)
	sudo=; [ "$(id -u)" = 0 ] || sudo=sudo
	if ! dpkg -s mono-complete mariadb-server xvfb xauth >/dev/null 2>&1; then
		$sudo apt-get update -qq
		$sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mariadb-server xvfb xauth
	fi
	database
	dotnet build --nologo -v q tests/STN7.Tests.csproj
	timeout 900 xvfb-run -a mono "$runner" tests/bin/Debug/net48/STN7.Tests.dll -noshadow
	;;
start)
	database
	dotnet build --nologo -v q src/STN7/STN7.csproj
	mkdir -p plc
	[ -f plc/station10.txt ] || echo D2001=0 > plc/station10.txt
	export ACTMULTI_DIR=plc
	if [ -n "${DISPLAY:-}" ]; then exec mono "$exe"; else exec xvfb-run -a mono "$exe"; fi
	;;
*)
	echo "usage: $0 test|start" >&2; exit 2
	;;
esac
