#!/usr/bin/env bash
# Builds the solution and runs every test. On a fresh Debian machine (as root) it first installs
# what the build and the tests need when it is missing.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v dotnet >/dev/null; then
	echo "test.sh: the .NET SDK (dotnet) is needed" >&2
	exit 1
fi

# Debian packages: aapt and the Android framework resources for the resource build, the Dosis font
# for the app's assets, openssl for the database stand-in's certificate.
missing=()
for pkg in aapt android-framework-res fonts-dosis openssl; do
	dpkg -s "$pkg" >/dev/null 2>&1 || missing+=("$pkg")
done
if [ ${#missing[@]} -gt 0 ]; then
	apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}"
fi

# The database stand-in (stubs/cosmosdb): reuse one already serving port 8081, else start it here
# and stop it by its process id when the script ends, whatever the tests did.
db=stubs/cosmosdb
export SSL_CERT_FILE="$PWD/$db/cert/ca-bundle.crt"
if ! (exec 3<>/dev/tcp/127.0.0.1/8081) 2>/dev/null; then
	[ -d "$db/node_modules" ] || (cd "$db" && npm ci --no-audit --no-fund)
	db_log=$(mktemp)
	node "$db/start.js" >"$db_log" 2>&1 &
	db_pid=$!
	trap 'kill "$db_pid" 2>/dev/null; rm -f "$db_log"' EXIT
	for _ in $(seq 60); do
		grep -q "stand-in ready" "$db_log" || ! kill -0 "$db_pid" 2>/dev/null && break
		sleep 1
	done
	if ! grep -q "stand-in ready" "$db_log"; then
		echo "test.sh: the database stand-in (node $db/start.js) did not get ready:" >&2
		cat "$db_log" >&2
		exit 1
	fi
fi

dotnet test JalsaVex.sln
