#!/usr/bin/env bash
# Builds the site, makes its database from web/schema.sql if it is absent, and starts the mail
# server (127.0.0.1:2525), the FastCGI Mono server and nginx on http://127.0.0.1:8080/.
# Ctrl-C (or ending this script) stops what it started.
set -euo pipefail
cd "$(dirname "$0")"
root="$PWD/web"
port=${PORT:-8080}
fastcgi=${FASTCGI_PORT:-9000}
temp=$(mktemp -d)
chmod 755 "$temp" # nginx workers (nobody under root) write request bodies there

dotnet build Article.csproj -nologo -v q
mkdir -p "$root/upload"
[ -f "$root/dvnews.db" ] || sqlite3 "$root/dvnews.db" < "$root/schema.sql"
sed -e "s|@ROOT@|$root|g" -e "s|@TEMP@|$temp|g" -e "s|@PORT@|$port|g" -e "s|@FASTCGI@|$fastcgi|g" host/nginx.conf > "$temp/nginx.conf"

pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait; rm -rf "$temp"' EXIT
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 & pids+=($!)
fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:$fastcgi & pids+=($!)
nginx -c "$temp/nginx.conf" -p "$temp" -g 'daemon off;' & pids+=($!)
echo "DvNews: http://127.0.0.1:$port/default.aspx (back office: admin_login.aspx)"
wait
