#!/usr/bin/env bash
# Starts what the jobs need, reusing what is already there: MariaDB in SQL Server's place (port 3307,
# data in .run/db) with the schema loaded, and the feed stand-in stubs/FeedServer (port 8089). It restores
# the NuGet packages too, as the test and start commands route HTTP through the feed stand-in.
set -euo pipefail
cd "$(dirname "$0")"
run="$PWD/.run"
socket="$run/db.sock"
mkdir -p "$run"

if ! command -v mariadbd >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if [ ! -d "$run/db/mysql" ]; then
    mariadb-install-db --datadir="$run/db" --user=root > "$run/db-install.log"
fi

if ! mariadb-admin --socket="$socket" ping >/dev/null 2>&1; then
    nohup mariadbd --datadir="$run/db" --user=root --bind-address=127.0.0.1 --port=3307 --socket="$socket" \
        --sql-mode=MSSQL > "$run/db.log" 2>&1 &
fi

if ! (exec 3<>/dev/tcp/127.0.0.1/8089) 2>/dev/null; then
    (cd stubs/FeedServer && nohup dotnet run -c Release -- 8089 &) > "$run/feed.log" 2>&1
fi

for i in $(seq 120); do
    if mariadb-admin --socket="$socket" ping >/dev/null 2>&1 && (exec 3<>/dev/tcp/127.0.0.1/8089) 2>/dev/null; then
        break
    fi
    [ "$i" -lt 120 ] || { echo "setup: MariaDB or the feed stand-in did not start (see $run)" >&2; exit 1; }
    sleep 1
done

mariadb --socket="$socket" -u root <<'SQL'
CREATE DATABASE IF NOT EXISTS mocksubsonic;
CREATE USER IF NOT EXISTS 'mocksubsonic'@'127.0.0.1' IDENTIFIED BY 'mocksubsonic';
GRANT ALL ON mocksubsonic.* TO 'mocksubsonic'@'127.0.0.1';
SQL
mariadb --socket="$socket" -u root mocksubsonic < MockSubSonic/schema.sql

dotnet restore MockSubSonic.slnx
