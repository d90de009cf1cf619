#!/usr/bin/env bash
# Builds, tests and starts Ahora_Impresion under Mono, with PostgreSQL and the SQL Server stand-in (stubs/SqlServer).
# Usage: bash ahora.sh test | start | stop
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
exe=src/bin/Debug/net48/Ahora_Impresion.exe
lock=/tmp/Ahora_Impresion.lock

setting() {   # a setting's value in src/App.config
    sed -n "/name=\"$1\"/{n;s/.*<value>\(.*\)<\/value>.*/\1/p}" src/App.config
}

# PostgreSQL with the database named by BBDD (created with its schema when missing), and the stand-in on Server's port.
database() {
    local bbdd port
    bbdd=$(setting BBDD)
    port=$(setting Server | sed 's/.*,//')
    read -r version cluster _ < <(pg_lsclusters -h | head -n 1)
    pg_ctlcluster "$version" "$cluster" start >/dev/null 2>&1 || true
    psql_postgres() { runuser -u postgres -- psql -qtAX "$@"; }
    until psql_postgres -c 'SELECT 1' >/dev/null 2>&1; do sleep 1; done
    [ "$(psql_postgres -c "SELECT 1 FROM pg_roles WHERE rolname = 'ahora'")" = 1 ] ||
        psql_postgres -c "CREATE ROLE ahora LOGIN PASSWORD 'ahora'"
    if [ "$(psql_postgres -c "SELECT 1 FROM pg_database WHERE datname = '$bbdd'")" != 1 ]; then
        runuser -u postgres -- createdb -O ahora "$bbdd"
        PGPASSWORD=ahora psql -q -h 127.0.0.1 -U ahora -d "$bbdd" -v ON_ERROR_STOP=1 -f src/Lornevan_Configuracion.sql
    fi
    if ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
        dotnet build stubs/SqlServer -v q -nologo
        nohup dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$port" >stubs/SqlServer/stand-in.log 2>&1 &
        until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 1; done
    fi
    echo "PostgreSQL database $bbdd; SQL Server stand-in on 127.0.0.1,$port (log: stubs/SqlServer/stand-in.log)"
}

case "${1:-}" in
    test)
        database
        PGPASSWORD=ahora psql -q -h 127.0.0.1 -U ahora -d "$(setting BBDD)" -v ON_ERROR_STOP=1 -f tests/datos.sql
        dotnet test tests
        ;;
    start)
        dotnet build src -v q -nologo
        database
        logins=$(grep -c '^login:' stubs/SqlServer/stand-in.log || true)
        mono-service -l:"$lock" "$exe"
        # Started once the stand-in sees the service's login; a failed start ends the process, and mono-service
        # writes its error to syslog.
        while pgrep -f "mono-service.exe -l:$lock" >/dev/null &&
            [ "$(grep -c '^login:' stubs/SqlServer/stand-in.log)" = "$logins" ]; do sleep 1; done
        sleep 1
        if pgrep -f "mono-service.exe -l:$lock" >/dev/null; then
            echo "Ahora_Impresion runs (process $(cat "$lock")); stop it with: bash ahora.sh stop"
        else
            echo "Ahora_Impresion did not start; mono-service wrote why to syslog" >&2
            exit 1
        fi
        ;;
    stop)
        kill "$(cat "$lock")"
        ;;
    *)
        echo "Usage: bash ahora.sh test | start | stop" >&2
        exit 2
        ;;
esac
