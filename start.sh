#!/usr/bin/env bash
# Runs the app on the device stand-in: ./start.sh [--gps LAT,LON] [--offline] [--tablet] [--data DIR]
# Builds the device and the app, starts the database stand-in unless one is serving port 8081 (and
# stops it when the device quits), then hands the person's commands to the device (see README).
set -euo pipefail
cd "$(dirname "$0")"

dotnet build stubs/Device/Device.csproj -nologo -v q -clp:ErrorsOnly >&2
dotnet build JalsaVexDroid/JalsaVexDroid.csproj -nologo -v q -clp:ErrorsOnly >&2

. stubs/cosmosdb/serve.sh

dotnet stubs/Device/bin/Debug/net10.0/Device.dll "$@"
