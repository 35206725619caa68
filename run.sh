#!/usr/bin/env bash
# bash run.sh build | start | test
set -e
cd "$(dirname "$0")"

build() {
    dotnet build src/Backend.csproj
    dotnet build stubs/SqlServer/SqlServer.csproj
    dotnet build tests
}

# PostgreSQL with the sample InfoSendSystem database made afresh, the SQL Server stand-in, Mono's
# ASP.NET for src/ and nginx, all in the background; stop_all ends them.
start_all() {
    build
    cluster=$(pg_lsclusters -h | awk 'NR == 1 { print $1 " " $2 }')
    pg_ctlcluster $cluster status > /dev/null || pg_ctlcluster $cluster start
    runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 <<'SQL'
drop database if exists infosendsystem with (force);
drop role if exists infosend;
create role infosend login password 'infosend';
create database infosendsystem owner infosend encoding 'UTF8' template template0;
SQL
    PGPASSWORD=infosend psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U infosend -d infosendsystem -f stubs/SqlServer/InfoSendSystem.sql
    mkdir -p .run
    dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll > .run/sqlserver.log 2>&1 &
    pids=$!
    fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > .run/mono.log 2>&1 &
    pids="$pids $!"
    nginx -p "$PWD/" -c nginx.conf -g 'daemon off;' &
    pids="$pids $!"
}

stop_all() {
    kill $pids 2> /dev/null || true
    wait $pids 2> /dev/null || true
}

case "$1" in
    build) build ;;
    start)
        start_all
        trap 'stop_all; exit 0' INT TERM
        echo "The site is at http://127.0.0.1:8080/ (Ctrl-C stops it)"
        wait
        ;;
    test)
        start_all
        trap stop_all EXIT
        for i in $(seq 120); do
            curl -sf -o /dev/null http://127.0.0.1:8080/test.aspx && break
            sleep 1
        done
        curl -sf -o /dev/null http://127.0.0.1:8080/test.aspx
        dotnet test tests
        ;;
    *) echo "usage: bash run.sh build|start|test"; exit 2 ;;
esac
