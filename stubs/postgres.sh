#!/usr/bin/env bash
# Stand-in for an Oracle server: starts Debian's PostgreSQL (installed where missing) with the
# login role efgen (password efgen), its database and its schema, and loads the views of Oracle's
# dictionary from stubs/oracle-diccionario.sql. Each SQL file given is loaded into a new, empty
# efgen schema, as efgen.
set -e
dir=$(dirname "$0")
export PGOPTIONS="-c client_min_messages=warning"
if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
version=$(ls /usr/lib/postgresql/*/bin/postgres | sort -V | tail -n 1 | cut -d / -f 5)
[ -d "/etc/postgresql/$version/main" ] || pg_createcluster "$version" main >/dev/null
pg_ctlcluster "$version" main status >/dev/null || pg_ctlcluster "$version" main start

psql_postgres() { runuser -u postgres -- psql -qX -v ON_ERROR_STOP=1 "$@"; }
psql_postgres -d postgres <<'SQL'
select 'create role efgen login password ''efgen''' where not exists (select from pg_roles where rolname = 'efgen') \gexec
select 'create database efgen owner efgen' where not exists (select from pg_database where datname = 'efgen') \gexec
SQL
psql_postgres -d efgen -c "create schema if not exists efgen authorization efgen" -f - < "$dir/oracle-diccionario.sql"

for fichero in "$@"; do
    PGPASSWORD=efgen psql -qX -v ON_ERROR_STOP=1 -h localhost -U efgen -d efgen \
        -c "drop schema if exists efgen cascade" -c "create schema efgen" -f "$fichero"
done
