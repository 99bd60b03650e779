#!/usr/bin/env bash
# Local PostgreSQL 15 for LORNEVIK: starts a cluster on 127.0.0.1 (port LORNEVIK_PGPORT, default 55432,
# data under LORNEVIK_PGDIR, default /var/tmp/lornevik-pg), creates the role and database lornevik
# (password lornevik) and loads WELMERA/sql/schema.sql into an empty database. Safe to run again.
#   scripts/db.sh         start (creating what is missing)
#   scripts/db.sh stop    stop the server
#   scripts/db.sh reset   drop the database and load the schema again
set -euo pipefail
cd "$(dirname "$0")/.."

PGBIN=${LORNEVIK_PGBIN:-/usr/lib/postgresql/15/bin}
PORT=${LORNEVIK_PGPORT:-55432}
DIR=${LORNEVIK_PGDIR:-/var/tmp/lornevik-pg}
DATA=$DIR/data
SCHEMA=WELMERA/sql/schema.sql

# The server may not run as root: as root, run it as the postgres user.
as_server() {
  if [ "$(id -u)" = 0 ]; then (cd / && runuser -u postgres -- "$@"); else "$@"; fi
}
running() { [ -f "$DATA/PG_VERSION" ] && as_server "$PGBIN/pg_ctl" -D "$DATA" status >/dev/null 2>&1; }
admin() { psql -X -q -v ON_ERROR_STOP=1 -h "$DIR" -p "$PORT" -U postgres "$@"; }
app() { PGPASSWORD=lornevik psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$PORT" -U lornevik -d lornevik "$@"; }

case "${1:-start}" in
  stop)
    if running; then as_server "$PGBIN/pg_ctl" -D "$DATA" -m fast -w stop; fi
    exit 0 ;;
  start|reset) ;;
  *) echo "usage: $0 [start|stop|reset]" >&2; exit 2 ;;
esac

if [ ! -f "$DATA/PG_VERSION" ]; then
  mkdir -p "$DIR"
  [ "$(id -u)" = 0 ] && chown postgres:postgres "$DIR"
  chmod 700 "$DIR"
  as_server "$PGBIN/initdb" -D "$DATA" -U postgres -E UTF8 --auth-local=trust --auth-host=scram-sha-256 >/dev/null
fi

if ! running; then
  as_server "$PGBIN/pg_ctl" -D "$DATA" -l "$DIR/server.log" -w \
    -o "-p $PORT -k $DIR -c listen_addresses=127.0.0.1" start >/dev/null
fi

if [ -z "$(admin -tAc "SELECT 1 FROM pg_roles WHERE rolname = 'lornevik'")" ]; then
  admin -c "CREATE ROLE lornevik LOGIN PASSWORD 'lornevik'"
fi
if [ "${1:-start}" = reset ]; then
  admin -c "DROP DATABASE IF EXISTS lornevik WITH (FORCE)"
fi
if [ -z "$(admin -tAc "SELECT 1 FROM pg_database WHERE datname = 'lornevik'")" ]; then
  admin -c "CREATE DATABASE lornevik OWNER lornevik ENCODING 'UTF8' TEMPLATE template0"
fi
if [ -z "$(app -tAc "SELECT to_regclass('public.\"FILA\"')")" ]; then
  app --single-transaction -f "$SCHEMA" >/dev/null
  echo "db.sh: schema loaded into lornevik on 127.0.0.1:$PORT"
fi
echo "db.sh: PostgreSQL running on 127.0.0.1:$PORT (database lornevik, user lornevik)"
