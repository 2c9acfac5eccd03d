#!/usr/bin/env bash
# Brings up the database that ZalvaNix and its tests use: installs PostgreSQL 15 where it is missing,
# starts it, creates the user and database zalvanix where they are absent, and loads the schema and
# the example's rows. Running it again does no harm.
set -euo pipefail
cd "$(dirname "$0")"

if [ ! -x /usr/lib/postgresql/15/bin/postgres ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql-15
fi
pg_lsclusters -h | grep -q '^15 *main' || pg_createcluster 15 main
# a server that does not answer is started; a pid file left behind may name a live process that is not it
pg_isready -q || pg_ctlcluster 15 main start

as_postgres() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qAt "$@"; }
[ "$(as_postgres -c "SELECT 1 FROM pg_roles WHERE rolname = 'zalvanix'")" = 1 ] ||
    as_postgres -c "CREATE USER zalvanix PASSWORD 'zalvanix'"
[ "$(as_postgres -c "SELECT 1 FROM pg_database WHERE datname = 'zalvanix'")" = 1 ] ||
    as_postgres -c "CREATE DATABASE zalvanix OWNER zalvanix"

PGPASSWORD=zalvanix PGOPTIONS=--client-min-messages=warning psql -h 127.0.0.1 -U zalvanix -d zalvanix -v ON_ERROR_STOP=1 -q \
    -f src/DBProc/schema.sql -f example/example.sql
