-- The database of ExcelSQL (Statics.EXCEL_SQL_URL); apply as postgres: psql -v ON_ERROR_STOP=1 -f db/setup.sql
SELECT 'CREATE ROLE manager LOGIN PASSWORD ''manager''' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'manager')\gexec
SELECT 'CREATE DATABASE backend OWNER manager' WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = 'backend')\gexec
\connect backend
CREATE SCHEMA IF NOT EXISTS excel AUTHORIZATION manager;
