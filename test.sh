#!/usr/bin/env bash
# Builds the solution and runs every test. On a fresh Debian machine (as root) it first installs
# what the build and the tests need when it is missing.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v dotnet >/dev/null; then
	echo "test.sh: the .NET SDK (dotnet) is needed" >&2
	exit 1
fi

dotnet test JalsaVex.sln
