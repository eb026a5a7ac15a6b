#!/usr/bin/env bash
# Starts PostgreSQL on 127.0.0.1:5432 and creates the database that web/web.config names (user tds, password
# tds) from schema.sql and demo.sql when it is absent. With --reset its tables are made anew.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
db=$(grep -o 'Database=[^;"]*' "$here/../web/web.config" | cut -d= -f2)
version=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main >/dev/null
pg_ctlcluster "$version" main start &>/dev/null || true
until pg_isready -h 127.0.0.1 -q; do sleep 0.5; done
psql_admin() { su postgres -c "psql -v ON_ERROR_STOP=1 -q $*"; }
psql_admin "-tc \"SELECT 1 FROM pg_roles WHERE rolname = 'tds'\"" | grep -q 1 || psql_admin "-c \"CREATE ROLE tds LOGIN PASSWORD 'tds'\""
if ! psql_admin "-tc \"SELECT 1 FROM pg_database WHERE datname = '$db'\"" | grep -q 1; then
    psql_admin "-c 'CREATE DATABASE $db OWNER tds'"
    load=1
fi
if [ "${1:-}" = "--reset" ]; then
    PGPASSWORD=tds PGOPTIONS='-c client_min_messages=warning' psql -h 127.0.0.1 -U tds -d $db -q -c 'DROP SCHEMA public CASCADE' -c 'CREATE SCHEMA public'
    load=1
fi
if [ -n "${load:-}" ]; then
    PGPASSWORD=tds psql -h 127.0.0.1 -U tds -d $db -v ON_ERROR_STOP=1 -q -f "$here/schema.sql" -f "$here/demo.sql" >/dev/null
fi
