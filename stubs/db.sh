#!/usr/bin/env bash
# Starts the PostgreSQL that stands in for the host's SQL Server database, makes the role and
# database that ZentaRaEntities' default connection string names, and loads stubs/schema.sql.
# Running it again does no harm.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
if ! command -v pg_ctlcluster >/dev/null; then
    apt-get update && apt-get install -y postgresql
fi
pg_lsclusters -h | grep -q online || pg_ctlcluster "$(pg_lsclusters -h | awk 'NR==1 {print $1}')" main start
as_postgres() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qtA "$@"; }
[ "$(as_postgres -c "SELECT 1 FROM pg_roles WHERE rolname = 'zentara'")" = 1 ] \
    || as_postgres -c "CREATE ROLE zentara LOGIN PASSWORD 'zentara'"
[ "$(as_postgres -c "SELECT 1 FROM pg_database WHERE datname = 'zentara'")" = 1 ] \
    || as_postgres -c "CREATE DATABASE zentara OWNER zentara"
PGPASSWORD=zentara psql -h localhost -U zentara -d zentara -v ON_ERROR_STOP=1 -q -f "$here/schema.sql"
