#!/bin/bash
# Stand-in for SQL Server: starts MariaDB (data in <repo>/.data/mariadb, socket .data/mariadb.sock,
# 127.0.0.1:13306) with the GroveSample database from sample.sql, then the TDS server (TdsServer.cs) on the
# port that src/GroveToolKit.config names. Idempotent: what already runs is left alone. Run as root.
# Stop: kill $(cat .data/tds.pid) $(cat .data/mariadb.pid)
set -e
export PATH=$PATH:/usr/sbin:/sbin DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1
here=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
root=$(cd "$here/../.." && pwd)
data=$root/.data
sock=$data/mariadb.sock
port=13306
config=$root/src/GroveToolKit.config
tdsport=$(sed -n 's/.*Data Source=[^,;"]*,\([0-9]*\).*/\1/p' "$config")
up() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
wait_up() { for i in $(seq 120); do up "$1" && return 0; sleep 0.5; done; echo "port $1 did not open, see $2" >&2; exit 1; }
mkdir -p "$data"

if ! up $port; then
	if [ ! -d "$data/mariadb/mysql" ]; then
		mariadb-install-db --user=root --datadir="$data/mariadb" >"$data/mariadb-install.log" 2>&1
	fi
	setsid -f mariadbd --user=root --datadir="$data/mariadb" --socket="$sock" --port=$port \
		--bind-address=127.0.0.1 --pid-file="$data/mariadb.pid" --log-error="$data/mariadb.log" </dev/null >/dev/null 2>&1
	wait_up $port "$data/mariadb.log"
fi

if [ -z "$(mariadb --socket="$sock" -uroot -N -e "SHOW DATABASES LIKE 'GroveSample'")" ]; then
	mariadb --socket="$sock" -uroot -e "CREATE DATABASE GroveSample;
		CREATE USER IF NOT EXISTS 'grove'@'localhost' IDENTIFIED BY 'grove';
		CREATE USER IF NOT EXISTS 'grove'@'127.0.0.1' IDENTIFIED BY 'grove';
		GRANT ALL ON GroveSample.* TO 'grove'@'localhost', 'grove'@'127.0.0.1';"
	mariadb -h127.0.0.1 -P$port -ugrove -pgrove GroveSample <"$here/sample.sql" ||
		{ mariadb --socket="$sock" -uroot -e "DROP DATABASE GroveSample"; exit 1; }
fi

if ! up "$tdsport"; then
	dotnet build "$here/TdsServer.csproj" -c Release -o "$data/tds" -nologo -v q -clp:ErrorsOnly >"$data/tds-build.log" 2>&1 ||
		{ cat "$data/tds-build.log" >&2; exit 1; }
	setsid -f bash -c 'echo $$ >"$1/tds.pid"; exec dotnet "$1/tds/TdsServer.dll" "$2" '$port' >>"$1/tds.log" 2>&1 </dev/null' - "$data" "$config"
	wait_up "$tdsport" "$data/tds.log"
fi
