#!/bin/bash
# Starts MariaDB, loads db/schema.sql, builds src/Bin and serves src/ at http://127.0.0.1:$PORT/ (nginx + fastcgi-mono-server4).
set -e
cd "$(dirname "$0")"
PORT=8080
if ! mariadb -e 'select 1' >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  setsid mysqld_safe >/dev/null 2>&1 < /dev/null &
  until mariadb -e 'select 1' >/dev/null 2>&1; do sleep 1; done
fi
mariadb < db/schema.sql
mariadb -e "CREATE USER IF NOT EXISTS crm@localhost IDENTIFIED BY 'crm'; CREATE USER IF NOT EXISTS crm@'127.0.0.1' IDENTIFIED BY 'crm';
  GRANT ALL ON crm.* TO crm@localhost; GRANT ALL ON crm.* TO crm@'127.0.0.1';"
dotnet build -v q -nologo Site.csproj
mkdir -p /tmp/crm-nginx
cat > /tmp/crm-nginx/nginx.conf <<CONF
pid /tmp/crm-nginx/pid;
error_log /tmp/crm-nginx/error.log;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:$PORT;
    root $PWD/src;
    location / {
      fastcgi_pass 127.0.0.1:$((PORT + 1));
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
pkill -f fastcgi-mono-server4 || true
nginx -p /tmp/crm-nginx -c nginx.conf -s stop 2>/dev/null || true
sleep 1
setsid fastcgi-mono-server4 /applications=/:$PWD/src /socket=tcp:127.0.0.1:$((PORT + 1)) > /tmp/crm-nginx/mono.log 2>&1 < /dev/null &
nginx -p /tmp/crm-nginx -c nginx.conf
curl -sf --retry 60 --retry-all-errors --retry-delay 1 -o /dev/null http://127.0.0.1:$PORT/frmLogin.aspx
echo "Site: http://127.0.0.1:$PORT/frmLogin.aspx (user admin, password admin)"
