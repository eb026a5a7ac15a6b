#!/usr/bin/env bash
# Starts the site on http://127.0.0.1:8080: PostgreSQL (database made when absent), the build when needed,
# Mono's FastCGI server for web/ and nginx in front of it.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
bash "$root/db/setup.sh"
if [ ! -f "$root/web/bin/Deduction.dll" ] || [ -n "$(find "$root/src" "$root/Jalsano" "$root/stubs" "$root/web" -name '*.cs' -newer "$root/web/bin/Deduction.dll")" ]; then
    dotnet build "$root/Deduction.csproj" -nologo -v q
fi
run=/tmp/deduction-site
mkdir -p "$run"
pkill -f "fastcgi-mono-server4.*--port=9000" 2>/dev/null || true
MONO_IOMAP=all nohup fastcgi-mono-server4 --applications=/:"$root/web" --socket=tcp --address=127.0.0.1 --port=9000 \
    > "$run/fastcgi.log" 2>&1 &
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log $run/nginx-access.log;
    server {
        listen 127.0.0.1:8080;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
        root $root/web;
    }
}
CONF
[ -f "$run/nginx.pid" ] && kill "$(cat "$run/nginx.pid")" 2>/dev/null || true
sleep 1
nginx -c "$run/nginx.conf"
echo "Serving http://127.0.0.1:8080/ (logs in $run)"
