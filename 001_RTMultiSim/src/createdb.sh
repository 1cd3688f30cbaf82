#!/usr/bin/env bash
# Creates the results database on this machine's PostgreSQL (run as root, the server started):
# the role and database named in App.config, then the tables of schema.sql.
set -euo pipefail
cd "$(dirname "$0")"
su postgres -c "psql -v ON_ERROR_STOP=1 -q" <<'SQL'
DROP DATABASE IF EXISTS rtmultisim;
DROP ROLE IF EXISTS rtmultisim;
CREATE ROLE rtmultisim LOGIN PASSWORD 'rtmultisim';
CREATE DATABASE rtmultisim OWNER rtmultisim;
SQL
PGPASSWORD=rtmultisim psql -h localhost -U rtmultisim -d rtmultisim -v ON_ERROR_STOP=1 -q -f schema.sql
