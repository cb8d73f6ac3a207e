#!/bin/bash
# Builds, makes data/activity.db from the schema when it is missing, and starts on 127.0.0.1:
#   back office  http://127.0.0.1:8080/   public site  http://127.0.0.1:8081/   uploaded images  http://127.0.0.1:8080/uploads/
#   SMTP sink on port 25 (prints each mail), FTP server on port 2121 (user activity, password activity) into data/uploads.
# Ctrl-C stops all of it.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
BACK=$ROOT/ActivityManage
PUBLIC=$ROOT/Reading-Play-Lecture-2016

dotnet build ActivityRegistration.slnx
mkdir -p data/uploads data/nginx/logs "$BACK/App_Data" "$PUBLIC/App_Data"
[ -f data/activity.db ] || sqlite3 data/activity.db < ActivityModel/schema.sql

pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait; exit 0' INT TERM
/usr/bin/python3 -u -m smtpd -n -c DebuggingServer 127.0.0.1:25 & pids+=($!)
/usr/bin/python3 -u -m pyftpdlib -i 127.0.0.1 -p 2121 -w -d data/uploads -u activity -P activity & pids+=($!)
fastcgi-mono-server4 /applications=/:"$BACK"/ /socket=tcp:127.0.0.1:9080 & pids+=($!)
fastcgi-mono-server4 /applications=/:"$PUBLIC"/ /socket=tcp:127.0.0.1:9081 & pids+=($!)

cat > data/nginx/nginx.conf <<CONF
daemon off;
pid $ROOT/data/nginx/nginx.pid;
error_log $ROOT/data/nginx/logs/error.log;
events {}
http {
    access_log off;
    client_max_body_size 20m;
    include /etc/nginx/fastcgi_params;
    fastcgi_param PATH_INFO "";
    fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    server {
        listen 127.0.0.1:8080;
        root $BACK;
        location /uploads/ { alias $ROOT/data/uploads/; }
        location / { fastcgi_pass 127.0.0.1:9080; }
    }
    server {
        listen 127.0.0.1:8081;
        root $PUBLIC;
        location / { fastcgi_pass 127.0.0.1:9081; }
    }
}
CONF
nginx -p "$ROOT/data/nginx" -c "$ROOT/data/nginx/nginx.conf" & pids+=($!)
echo "back office: http://127.0.0.1:8080/  public site: http://127.0.0.1:8081/"
wait
