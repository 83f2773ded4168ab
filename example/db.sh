#!/bin/bash
# Creates, or creates again, a database holding the host's schema, the module's schema and the
# example's seed. Usage: bash example/db.sh [database]   (default: mpusx)
# Starts the local PostgreSQL cluster when it is down and makes the login role mpusx/mpusx.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
db=${1:-mpusx}
as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else sudo -u postgres "$@"; fi; }
if command -v pg_lsclusters >/dev/null && pg_lsclusters -h | grep -q down; then
  pg_lsclusters -h | awk '$4 == "down" {print $1, $2}' | while read -r v c; do pg_ctlcluster "$v" "$c" start; done
fi
as_postgres psql -q -v ON_ERROR_STOP=1 -c "DO \$\$ BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'mpusx') THEN CREATE ROLE mpusx LOGIN PASSWORD 'mpusx' CREATEDB; END IF; END \$\$"
as_postgres dropdb --if-exists --force "$db" 2>/dev/null
as_postgres createdb -O mpusx "$db"
PGPASSWORD=mpusx psql -q -h 127.0.0.1 -U mpusx -d "$db" -v ON_ERROR_STOP=1 \
  -f "$root/stubs/DotNetNuke/Schema/host.sql" \
  -f "$root/ZalneLix.MPUS-X.SqlDataProvider/Schema/module.sql" \
  -f "$root/example/seed.sql" >/dev/null
