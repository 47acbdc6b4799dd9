#!/usr/bin/env bash
# Stand-in for SQL Server: installs and starts PostgreSQL 15, sets the postgres password and
# (re)creates the databases workflow and payroll from workflow.sql and payroll.sql. Idempotent.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
sudo=""; [ "$(id -u)" = 0 ] || sudo="sudo"

if ! command -v pg_ctlcluster >/dev/null || [ -z "$(ls /usr/lib/postgresql 2>/dev/null)" ]; then
  $sudo apt-get update -qq && DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -qq postgresql >/dev/null
fi
version=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$version main" || $sudo pg_createcluster "$version" main >/dev/null
if ! pg_lsclusters -h | grep -q "^$version main .* online"; then
  # a socket lock left by a server that no longer runs (a restored machine, or one killed and
  # not yet reaped) blocks the start; as pg_ctlcluster does, a server runs if its cmdline says so
  for lock in /var/run/postgresql/.s.PGSQL.*.lock; do
    [ -e "$lock" ] && ! grep -qsw postgres "/proc/$(head -1 "$lock")/cmdline" && $sudo rm -f "$lock" "${lock%.lock}"
  done
  $sudo pg_ctlcluster "$version" main start
fi

as_postgres="runuser -u postgres --"; [ -z "$sudo" ] || as_postgres="sudo -u postgres"
psql_as() { $as_postgres psql -v ON_ERROR_STOP=1 -q "$@"; }

psql_as -c "alter user postgres password 'postgres'"
for db in workflow payroll; do
  psql_as -tAc "select 1 from pg_database where datname='$db'" | grep -q 1 || psql_as -c "create database $db"
  psql_as -c "alter database $db set search_path = dbo, public"
  psql_as -d "$db" < "$here/$db.sql"
done
echo "stand-in ready: databases workflow and payroll on localhost:5432"
