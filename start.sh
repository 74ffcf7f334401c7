#!/usr/bin/env bash
# Starts eAIWeb on this machine: the SQL Server stand-in (seeded on first start), the directory and
# mail stand-ins, fastcgi-mono-server4 serving src/ and nginx in front of it. Ctrl-C (or SIGTERM) stops all.
# FRESH=1 starts from a fresh copy of the seeded databases. PORT sets the web port (default 8080).
set -u
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN=$ROOT/.run
PORT=${PORT:-8080}
mkdir -p "$RUN/db" "$RUN/nginx"
[ "${FRESH:-0}" = 1 ] && rm -f "$RUN"/db/*.db
dotnet build src -v q -nologo || exit 1
dotnet build stubs/SqlServer -c Release -o stubs/SqlServer/bin -v q -nologo || exit 1

pids=()
stop() {
  kill "${pids[@]}" 2>/dev/null
  for f in "$RUN/nginx.pid" "$RUN/ldap/slapd.pid" "$RUN/mail/smtpd.pid"; do [ -f "$f" ] && kill "$(cat "$f")" 2>/dev/null; done
  wait 2>/dev/null; exit 0
}
trap stop INT TERM

wait_port() { for i in $(seq 1 150); do (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.2; done; echo "port $1 did not open" >&2; stop; }

bash stubs/ldap/start.sh "$RUN/ldap" > /dev/null || stop
bash stubs/smtp/start.sh "$RUN/mail" > /dev/null || stop

dotnet stubs/SqlServer/bin/SqlServer.dll 14330 "$RUN/db" eAIWeb=src/App_Data/eAIWeb.sql ERP=stubs/SqlServer/ERP.sql > "$RUN/sqlserver.log" 2>&1 &
pids+=($!)
wait_port 14330

fastcgi-mono-server4 /applications=/:"$ROOT/src/" /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1 &
pids+=($!)
wait_port 9000

sed -e "s#@RUN@#$RUN#g" -e "s#@ROOT@#$ROOT/src#g" -e "s#@PORT@#$PORT#g" stubs/nginx.conf > "$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf" -p "$RUN/nginx" &
pids+=($!)
wait_port "$PORT"

echo "eAIWeb is running at http://127.0.0.1:$PORT/default.aspx (Ctrl-C stops it)"
wait
