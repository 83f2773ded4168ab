#!/bin/bash
# The example's start: builds every part, creates the database mpusx, assembles the site in
# example/site/ and serves it on http://localhost:8080/ (portal 0) and http://127.0.0.1:8080/
# (portal 1): fastcgi-mono-server4 behind nginx, in the background, with their pid, logs and temp
# files in example/run/. Returns once the site answers. `bash example/start.sh stop` stops them.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run=$root/example/run
site=$root/example/site
for server in nginx fastcgi; do
  if [ -f "$run/$server.pid" ]; then
    pid=$(cat "$run/$server.pid")
    kill "$pid" 2>/dev/null || true
    while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
    rm -f "$run/$server.pid"
  fi
done
[ "${1:-}" = stop ] && exit 0

dotnet build "$root/MPUSX.slnx" -v q -nologo
bash "$root/example/db.sh" mpusx

# The site: the host's pages and web.config, every assembly in bin/, the module's views,
# resources and manifest in DesktopModules/ZalneLix.MPUS-Xtreme/.
rm -rf "$site"
mkdir -p "$site/bin" "$run"
cp "$root"/example/{web.config,Default.aspx,Logoff.aspx} "$site/"
for dir in "$root"/ZalneLix.MPUS-X*/bin/Debug/net48 "$root"/stubs/*/bin/Debug/net48; do cp "$dir"/*.dll "$site/bin/"; done
module=$site/DesktopModules/ZalneLix.MPUS-Xtreme
mkdir -p "$module"
find "$root/ZalneLix.MPUS-X" -mindepth 1 -maxdepth 1 ! -name src ! -name bin ! -name obj ! -name '*.csproj' \
  -exec cp -rt "$module" {} +

MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 \
  </dev/null >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"
sed -e "s|@RUN@|$run|g" -e "s|@SITE@|$site|g" "$root/example/nginx.conf" >"$run/nginx.conf"
/usr/sbin/nginx -e "$run/nginx-error.log" -c "$run/nginx.conf"

# Waits for an answer other than nginx's 502 (the application not listening yet).
for i in $(seq 60); do
  if exec 3<>/dev/tcp/127.0.0.1/8080 && printf 'GET / HTTP/1.0\r\nHost: localhost:8080\r\n\r\n' >&3 &&
     read -r -t 120 status <&3 && [[ $status == HTTP/* && $status != *" 502 "* ]]; then
    echo "Serving http://localhost:8080/ and http://127.0.0.1:8080/: ${status%$'\r'}"
    exit 0
  fi 2>/dev/null
  exec 3<&- 2>/dev/null || true
  sleep 1
done
echo "The site does not answer: see $run/fastcgi.log and $run/nginx-error.log" >&2
exit 1
