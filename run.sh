#!/usr/bin/env bash
# The site's one script.
#   bash run.sh install   packages, client libraries and NuGet restore
#   bash run.sh start     install, database, build, then the site on http://127.0.0.1:8080/home
#   bash run.sh test      start, then the tests (last line: N passed, N failed)
#   bash run.sh stop      ends what start started
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/.run
PORT=8080
FCGI=9000
DB=surface
mkdir -p "$RUN"

install()
{
    local need=""
    command -v mono >/dev/null || need="$need mono-complete"
    command -v fastcgi-mono-server4 >/dev/null || need="$need mono-fastcgi-server4"
    command -v nginx >/dev/null || need="$need nginx"
    command -v mariadbd >/dev/null || [ -x /usr/sbin/mariadbd ] || need="$need mariadb-server"
    [ -e /usr/lib/libgdiplus.so ] || [ -e /usr/lib/x86_64-linux-gnu/libgdiplus.so.0 ] || ls /usr/lib/*/libgdiplus.so* >/dev/null 2>&1 || need="$need libgdiplus"
    command -v wkhtmltopdf >/dev/null || need="$need wkhtmltopdf"
    if [ -n "$need" ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
    fi
    if [ ! -e web/lib/jquery/jquery.min.js ] || [ ! -e web/lib/bootstrap/js/bootstrap.min.js ]; then
        npm install --no-audit --no-fund --silent >/dev/null
        mkdir -p web/lib/jquery web/lib/bootstrap
        cp node_modules/jquery/dist/jquery.min.js web/lib/jquery/
        cp -r node_modules/bootstrap/dist/* web/lib/bootstrap/
    fi
    dotnet restore site.csproj -v q >/dev/null
    dotnet restore tests/Tests.csproj -v q >/dev/null
}

database()
{
    if ! mariadb-admin ping >/dev/null 2>&1; then
        service mariadb start >/dev/null
        touch "$RUN/mariadb.started"
    fi
    mariadb -e "CREATE DATABASE IF NOT EXISTS $DB;
        CREATE USER IF NOT EXISTS '$DB'@'127.0.0.1' IDENTIFIED BY '$DB';
        CREATE USER IF NOT EXISTS '$DB'@'localhost' IDENTIFIED BY '$DB';
        GRANT ALL ON $DB.* TO '$DB'@'127.0.0.1';
        GRANT ALL ON $DB.* TO '$DB'@'localhost';"
    if [ "$(mariadb -N -e "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA='$DB'")" = "0" ]; then
        if ! { mariadb "$DB" < db/schema.sql && mariadb "$DB" < db/seed.sql; }; then
            mariadb -e "DROP DATABASE $DB"
            return 1
        fi
    fi
}

build()
{
    dotnet build site.csproj -v q -nologo -clp:ErrorsOnly
}

stopsite()
{
    for p in fastcgi nginx; do
        if [ -f "$RUN/$p.pid" ]; then
            kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
            rm -f "$RUN/$p.pid"
        fi
    done
    sleep 1
}

start()
{
    install
    database
    build
    stopsite
    # The per-surface controls are generated again on first use, from the current template and fields.
    find web/controls/surface -name '*.ascx' ! -name 'surface*.ascx' -delete
    mkdir -p web/upload/temp web/mail web/App_Data "$RUN/nginx"
    sed -e "s#@ROOT@#$ROOT#g" -e "s#@RUN@#$RUN#g" -e "s#@PORT@#$PORT#g" -e "s#@FCGI@#$FCGI#g" nginx.conf > "$RUN/nginx.conf"
    (cd web && MONO_IOMAP=all exec setsid fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:$FCGI \
        < /dev/null > "$RUN/fastcgi.log" 2>&1) &
    echo $! > "$RUN/fastcgi.pid"
    nginx -c "$RUN/nginx.conf" -p "$RUN/nginx"
    for i in $(seq 1 60); do
        if curl -s -m 60 -o /dev/null -w "%{http_code}" "http://127.0.0.1:$PORT/home" | grep -q 200; then
            echo "http://127.0.0.1:$PORT/home"
            return 0
        fi
        sleep 2
    done
    echo "the site did not answer; see $RUN/fastcgi.log" >&2
    return 1
}

runtests()
{
    start
    dotnet build tests/Tests.csproj -v q -nologo -clp:ErrorsOnly
    local runner=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
    local out=$RUN/tests.log
    set +e
    mono "$runner" tests/bin/Tests.dll -parallel none > "$out" 2>&1
    local rc=$?
    set -e
    grep -vE "^\s*$" "$out" | tail -n 40
    local total failed
    total=$(grep -oE "Total: [0-9]+" "$out" | tail -1 | grep -oE "[0-9]+" || echo 0)
    failed=$(grep -oE "Failed: [0-9]+" "$out" | tail -1 | grep -oE "[0-9]+" || echo 0)
    echo "$((total - failed)) passed, $failed failed"
    [ "$rc" = 0 ] && [ "$total" -gt 0 ]
}

stop()
{
    stopsite
    if [ -f "$RUN/mariadb.started" ]; then
        service mariadb stop >/dev/null || true
        rm -f "$RUN/mariadb.started"
    fi
}

case "${1:-}" in
    install) install ;;
    start) start ;;
    test) runtests ;;
    stop) stop ;;
    *) echo "usage: bash run.sh install|start|test|stop" >&2; exit 2 ;;
esac
