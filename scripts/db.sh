#!/usr/bin/env bash
# Starts Debian's PostgreSQL, creates the role and the database "backoffice" and loads sql/*.sql.
set -euo pipefail
cd "$(dirname "$0")/.."
ver=$(pg_lsclusters -h | awk 'NR==1{print $1}')
pg_ctlcluster "$ver" main start 2>/dev/null || true
psql_pg() { su postgres -c "psql -v ON_ERROR_STOP=1 -qtc \"$1\""; }
psql_pg "SELECT 1 FROM pg_roles WHERE rolname='backoffice'" | grep -q 1 \
  || psql_pg "CREATE ROLE backoffice LOGIN SUPERUSER PASSWORD 'backoffice'"
psql_pg "SELECT 1 FROM pg_database WHERE datname='backoffice'" | grep -q 1 \
  || psql_pg "CREATE DATABASE backoffice OWNER backoffice"
for f in sql/*.sql; do
  [ -e "$f" ] && PGOPTIONS="-c client_min_messages=warning" PGPASSWORD=backoffice psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U backoffice -d backoffice -f "$f" >/dev/null
done
echo "PostgreSQL ready: Host=127.0.0.1;Username=backoffice;Password=backoffice;Database=backoffice"
