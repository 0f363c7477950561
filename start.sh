#!/bin/bash
# Builds the project and serves the site on http://127.0.0.1:$PORT/ (default 8080): nginx in
# front of fastcgi-mono-server4, both on the loopback. The site runs from a copy of web/ in
# $RUN_DIR (default run/$PORT), whose database is made from db/schema.sql and
# stubs/sample-data.sql when there is none. Ctrl+C stops both servers.
set -euo pipefail
cd "$(dirname "$0")"
PORT="${PORT:-8080}"
RUN_DIR="$(mkdir -p "${RUN_DIR:-run/$PORT}" && cd "${RUN_DIR:-run/$PORT}" && pwd)"

[ -n "${SKIP_BUILD:-}" ] || dotnet build src/Welririx.csproj -v q -nologo >&2
mkdir -p "$RUN_DIR/site/App_Data" "$RUN_DIR/tmp"
cp -r web/. stubs/web/. "$RUN_DIR/site/"
if [ ! -f "$RUN_DIR/site/App_Data/welririx.db" ]; then
	cat db/schema.sql stubs/sample-data.sql | sqlite3 "$RUN_DIR/site/App_Data/welririx.db"
fi
sed -e "s#@PORT@#$PORT#g" -e "s#@RUN@#$RUN_DIR#g" conf/nginx.conf > "$RUN_DIR/nginx.conf"
rm -f "$RUN_DIR/fcgi.sock"

export TMPDIR="$RUN_DIR/tmp" MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$RUN_DIR/site" /socket=unix:"$RUN_DIR/fcgi.sock" /printlog=false &
FCGI=$!
trap 'kill $FCGI 2>/dev/null; kill $(cat "$RUN_DIR/nginx.pid" 2>/dev/null) 2>/dev/null' EXIT INT TERM
for i in $(seq 100); do [ -S "$RUN_DIR/fcgi.sock" ] && break; sleep 0.1; done
chmod 777 "$RUN_DIR/fcgi.sock"
echo "Serving http://127.0.0.1:$PORT/" >&2
nginx -p "$RUN_DIR" -c "$RUN_DIR/nginx.conf" &
wait $!
