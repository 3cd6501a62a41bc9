#!/usr/bin/env bash
# Runs the app on the device stand-in: ./start.sh [--gps LAT,LON] [--offline] [--tablet] [--data DIR]
# Builds the device and the app, starts the database stand-in unless one is serving port 8081 (and
# stops it when the device quits), then hands the person's commands to the device (see README).
set -euo pipefail
cd "$(dirname "$0")"

dotnet build stubs/Device/Device.csproj -nologo -v q -clp:ErrorsOnly >&2
dotnet build 002_JalsaVexDroid/JalsaVexDroid.csproj -nologo -v q -clp:ErrorsOnly >&2

db=stubs/cosmosdb
export SSL_CERT_FILE="$PWD/$db/cert/ca-bundle.crt"
if ! (exec 3<>/dev/tcp/127.0.0.1/8081) 2>/dev/null; then
	[ -d "$db/node_modules" ] || (cd "$db" && npm ci --no-audit --no-fund >&2)
	db_log=$(mktemp)
	node "$db/start.js" >"$db_log" 2>&1 &
	db_pid=$!
	trap 'kill "$db_pid" 2>/dev/null; rm -f "$db_log"' EXIT
	for _ in $(seq 60); do
		grep -q "stand-in ready" "$db_log" || ! kill -0 "$db_pid" 2>/dev/null && break
		sleep 1
	done
	if ! grep -q "stand-in ready" "$db_log"; then
		echo "start.sh: the database stand-in (node $db/start.js) did not get ready:" >&2
		cat "$db_log" >&2
		exit 1
	fi
fi

dotnet stubs/Device/bin/Debug/net10.0/Device.dll "$@"
