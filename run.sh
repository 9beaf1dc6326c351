#!/bin/bash
# 启动站点：fastcgi-mono-server4 在 nginx 之后，http://127.0.0.1:$PORT/ (默认 8080)，Ctrl-C 一起结束。
# SITE 指定站点目录 (默认 src)；缺 money.db 时由 money.sql 建立。
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
SITE=$(cd "${SITE:-$ROOT/src}" && pwd)
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1000))}

[ -f "$ROOT/src/bin/Site.dll" ] || dotnet build "$ROOT/src/Site.csproj"
[ -f "$SITE/App_Data/money.db" ] || sqlite3 "$SITE/App_Data/money.db" < "$SITE/App_Data/money.sql"

RUN=$(mktemp -d)
cat > "$RUN/nginx.conf" <<CONF
user $(id -un);
worker_processes 1;
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        location = / { return 302 /Login.aspx; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF

trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$RUN"' EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT &
nginx -e "$RUN/error.log" -p "$RUN" -c "$RUN/nginx.conf" &
echo "http://127.0.0.1:$PORT/"
wait -n
