#!/usr/bin/env bash
# The one test command: installs Mono and PostgreSQL if missing, starts PostgreSQL, makes the
# galreno role and database, loads src/schema.sql, then builds and runs the xunit tests.
set -euo pipefail
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

if ! command -v mono >/dev/null || [ -z "$(pg_lsclusters -h 2>/dev/null)" ]; then
	apt-get update
	apt-get install -y mono-devel postgresql
fi

# Start the (first) cluster if it is not running.
read -r PGVER PGCLUSTER PGPORT PGSTATUS _ < <(pg_lsclusters -h | head -n1)
if [ "$PGSTATUS" != "online" ]; then
	pg_ctlcluster "$PGVER" "$PGCLUSTER" start
fi
for _ in $(seq 30); do pg_isready -q -h 127.0.0.1 -p "$PGPORT" && break; sleep 1; done

asroot() { su postgres -c "psql -p $PGPORT -tAq -v ON_ERROR_STOP=1 -c \"$1\""; }
[ "$(asroot "SELECT 1 FROM pg_roles WHERE rolname='galreno'")" = 1 ] ||
	asroot "CREATE ROLE galreno LOGIN PASSWORD 'galreno'"
[ "$(asroot "SELECT 1 FROM pg_database WHERE datname='galreno'")" = 1 ] ||
	asroot "CREATE DATABASE galreno OWNER galreno"

if [ -f src/schema.sql ]; then
	PGPASSWORD=galreno PGOPTIONS="-c client_min_messages=warning" psql -q -h 127.0.0.1 -p "$PGPORT" -U galreno -d galreno -v ON_ERROR_STOP=1 \
		-f src/schema.sql >/dev/null
fi

rm -rf tests/TestResults
rc=0
dotnet test tests/GALRENO.CentralServices.Tests.csproj --results-directory tests/TestResults \
	--logger "trx;LogFileName=results.trx" "$@" || rc=$?
trx=tests/TestResults/results.trx
if [ -f "$trx" ]; then
	counters=$(grep -o '<Counters [^>]*>' "$trx")
	get() { echo "$counters" | sed -n "s/.* $1=\"\([0-9]*\)\".*/\1/p"; }
	echo "$(get passed) passed, $(get failed) failed"
fi
exit $rc
