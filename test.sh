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

# The database stand-in, started for the tests and stopped after them.
. stubs/cosmosdb/serve.sh

dotnet test JalsaVex.sln
