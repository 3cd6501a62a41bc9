# Sourced by test.sh and start.sh from the repo root: makes sure the database stand-in serves
# https://localhost:8081/. One already serving is reused; else it is started here and stopped by its
# process id when the calling script ends. SSL_CERT_FILE makes dotnet trust its certificate.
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
		echo "the database stand-in (node $db/start.js) did not get ready:" >&2
		cat "$db_log" >&2
		exit 1
	fi
fi
