#!/bin/bash
# Starts the specimen master at http://127.0.0.1:8080/frmSpecimenMaster.aspx: installs the Debian
# packages if missing, starts MariaDB, loads the schema, builds, and serves src/ with
# fastcgi-mono-server4 behind nginx. Run again to restart after a change.
set -e
cd "$(dirname "$0")"
packages="mono-devel mono-fastcgi-server4 nginx-light mariadb-server curl"
if ! dpkg -s $packages >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi
service mariadb start
mysql < src/App_Data/schema.sql
dotnet build src/SpecimenMaster.csproj

conf=/tmp/specimenmaster-nginx.conf
nginx -c $conf -s stop 2>/dev/null || true
pkill -f fastcgi-mono-server4 || true
cat > $conf <<CONF
events {}
http {
    server {
        listen 127.0.0.1:8080;
        root $PWD/src;
        location / {
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
setsid fastcgi-mono-server4 /applications=/:$PWD/src/ /socket=tcp:127.0.0.1:9000 > /tmp/specimenmaster-fastcgi.log 2>&1 < /dev/null &
nginx -c $conf 2> /tmp/specimenmaster-nginx.log || { cat /tmp/specimenmaster-nginx.log; exit 1; }
# The first request compiles the pages, which takes some seconds.
for i in $(seq 60); do
    curl -sf -o /dev/null http://127.0.0.1:8080/frmLogin.aspx && exit 0
    sleep 2
done
echo "the site did not answer; see /tmp/specimenmaster-fastcgi.log" >&2
exit 1
