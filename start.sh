#!/usr/bin/env bash
# Builds the site and runs it on 127.0.0.1: the SQL Server stand-in, fastcgi-mono-server4 and nginx.
# Settings (environment): WEB_PORT (8080), FASTCGI_PORT (9000), SQL_PORT (14330), DATA_DIR (./data); APPS_DIR (none):
# a folder of app and patch packages, served by the app server stand-in on the port of meta.config appsettings/appserver.
# Ctrl-C (or `kill` of this script) stops all three.
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
WEB_PORT=${WEB_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
run="$root/run"
mkdir -p "$run"

SQL_PORT=${SQL_PORT:-14330}
DATA_DIR=${DATA_DIR:-$root/data}
dotnet build Meta.csproj -v q -nologo
dotnet build Meta.Data.SqlServer/Meta.Data.SqlServer.csproj -v q -nologo
dotnet build Meta.Contents.Services/Meta.Contents.Services.csproj -v q -nologo
dotnet build Meta.Member/Meta.Member.csproj -v q -nologo
dotnet build stubs/SqlServer/SqlServer.csproj -v q -nologo -o "$run/sqlserver"
if [ -n "${APPS_DIR:-}" ]; then
  APP_PORT=$(sed -n 's|.*key="appserver" value="http://127.0.0.1:\([0-9]*\)/*".*|\1|p' web/configs/meta.config)
  : "${APP_PORT:?meta.config appsettings/appserver names no port of 127.0.0.1}"
  dotnet build stubs/AppServer/AppServer.csproj -v q -nologo -o "$run/appserver"
fi

pids=()
stop() { for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done; wait 2>/dev/null || true; }
trap stop EXIT INT TERM

cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
daemon off;
events { worker_connections 64; }
http {
  access_log $run/nginx-access.log;
  client_body_temp_path $run/body;
  client_body_buffer_size 20m;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$WEB_PORT;
    root $root/web;
    location / {
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF

mono "$run/sqlserver/SqlServer.exe" --port "$SQL_PORT" --data "$DATA_DIR" > "$run/sqlserver.log" 2>&1 &
pids+=($!)
fastcgi-mono-server4 /applications=/:"$root/web/" /socket=tcp:127.0.0.1:$FASTCGI_PORT > "$run/fastcgi.log" 2>&1 &
pids+=($!)
nginx -c "$run/nginx.conf" &
pids+=($!)
if [ -n "${APPS_DIR:-}" ]; then
  mono "$run/appserver/AppServer.exe" --port "$APP_PORT" --packages "$APPS_DIR" --apikey API_KEY_PLACEHOLDER --secret API_SECRET_PLACEHOLDER > "$run/appserver.log" 2>&1 &
  pids+=($!)
  echo "App server stand-in: http://127.0.0.1:$APP_PORT/ (packages in $APPS_DIR)"
fi

echo "SQL Server stand-in: 127.0.0.1,$SQL_PORT (data in $DATA_DIR)"
echo "Site: http://127.0.0.1:$WEB_PORT/"
wait -n
