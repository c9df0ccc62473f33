#!/bin/sh
# Starts PostgreSQL and readies the database "backoffice" (scripts/db.sh: role, base, sql/*.sql, of which
# sql/001_service.sql is the stand-in's), then builds and starts the stand-in replication service.
#   stubs/Replicateur/start.sh [settings.xml]   (console: avis TETE msg | expulse RAISON | quitte)
set -e
cd "$(dirname "$0")/../.."
bash scripts/db.sh
dotnet build stubs/Replicateur/Replicateur.csproj -v q -nologo
exec mono bin/Replicateur/Replicateur.exe "${1:-bin/Replicateur/replicateur.xml}"
