#!/usr/bin/env bash
# Installs from Debian's packages what GroveKit needs and this machine lacks (as root), then starts
# the SQL Server stand-in and the MariaDB behind it when they are not running.
set -e
cd "$(dirname "$0")"
need=""
for p in mono-devel xvfb xauth mariadb-server xdg-utils; do
	dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
stubs/SqlServer/start.sh
