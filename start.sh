#!/usr/bin/env bash
# Starts the program on 127.0.0.1: PostgreSQL, the Elasticsearch stand-in, then the web host (schema and seed are made at its start).
set -euo pipefail
cd "$(dirname "$0")"

pg_ctlcluster 15 main start 2>/dev/null || true
for i in $(seq 1 30); do pg_isready -h 127.0.0.1 -q && break; sleep 1; done
su postgres -c "psql -tAc \"select 1 from pg_roles where rolname='ldi'\"" | grep -q 1 \
  || su postgres -c "psql -c \"create role ldi login superuser password 'ldi'\""

# The Elasticsearch stand-in (stubs/elasticsearch) on $LDI_ES_PORT (9200 by default, the port the settings name).
python3 stubs/elasticsearch/server.py "${LDI_ES_PORT:-9200}" &
trap 'kill $! 2>/dev/null' EXIT

dotnet run --project host/Peltafen.Compliance.LdiModule.Web.Host.csproj --urls "${LDI_URLS:-http://127.0.0.1:5080}"
