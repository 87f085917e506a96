#!/usr/bin/env bash
# ./lims.sh start: builds, then serves the application on http://127.0.0.1:8080/ until stopped (Ctrl-C), with a
#   private MariaDB server (data in .run/), the SQL Server stand-in in front of it, fastcgi-mono-server4 and nginx.
# ./lims.sh test: builds, starts MariaDB and the stand-in, runs the tests, and stops them.
set -euo pipefail
cd "$(dirname "$0")"
RUN=$PWD/.run
DB_PORT=3307
SQL_PORT=1433
PIDS=()

# A setting of a connection string in a config file: setting FILE NAME.
setting() { sed -n "s/.*[\";]$2=\([^;\"]*\).*/\1/p" "$1"; }

wait_for() { for _ in $(seq 60); do if eval "$1" >/dev/null 2>&1; then return; fi; sleep 1; done; echo "not started: $1" >&2; exit 1; }

build() {
    dotnet build src/Lims.csproj -nologo -v q
    dotnet build stubs/SqlServerStandIn -c Release -nologo -v q
}

# The database that CONFIG's dbLIMSConnString names, with its user, the schema, and the SQL files given after it.
load_db() {
    local config=$1 db user password
    shift
    db=$(setting "$config" "Initial Catalog"); user=$(setting "$config" "User ID"); password=$(setting "$config" Password)
    mariadb --socket="$RUN/db.sock" -uroot <<SQL
CREATE DATABASE IF NOT EXISTS \`$db\` CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '$user'@'127.0.0.1' IDENTIFIED BY '$password';
GRANT ALL ON \`$db\`.* TO '$user'@'127.0.0.1';
SQL
    cat src/App_Data/schema.sql "$@" | mariadb --socket="$RUN/db.sock" -uroot "$db"
}

start_services() {
    mkdir -p "$RUN/logs"
    trap stop EXIT
    [ -d "$RUN/db" ] || mariadb-install-db --datadir="$RUN/db" --user=root --auth-root-authentication-method=normal \
        > "$RUN/logs/install-db.log"
    mariadbd --no-defaults --datadir="$RUN/db" --socket="$RUN/db.sock" --port=$DB_PORT --bind-address=127.0.0.1 \
        --skip-name-resolve --user=root --pid-file="$RUN/db.pid" --log-error="$RUN/logs/mariadb.log" 2>/dev/null &
    wait_for "mariadb-admin --socket='$RUN/db.sock' -uroot ping"
    load_db src/Web.config
    dotnet stubs/SqlServerStandIn/bin/Release/net10.0/SqlServerStandIn.dll $SQL_PORT $DB_PORT > "$RUN/logs/standin.log" 2>&1 &
    PIDS+=($!)
    wait_for "bash -c '</dev/tcp/127.0.0.1/$SQL_PORT'"
}

stop() {
    [ ${#PIDS[@]} -eq 0 ] || kill "${PIDS[@]}" 2>/dev/null || true
    mariadb-admin --socket="$RUN/db.sock" -uroot shutdown 2>/dev/null || true
    wait
}

case "${1:-}" in
    start)
        build
        start_services
        fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > "$RUN/logs/fastcgi.log" 2>&1 &
        PIDS+=($!)
        nginx -p "$RUN" -c "$PWD/host/nginx.conf" &
        PIDS+=($!)
        wait_for "curl -sf -X POST -H 'Content-Type: application/json' -d '{}' http://127.0.0.1:8080/WebService.asmx/HelloWorld"
        echo "Serving http://127.0.0.1:8080/WebService.asmx (Ctrl-C stops)"
        trap 'exit 0' INT TERM
        wait "${PIDS[@]}"
        ;;
    test)
        build
        dotnet build tests/Lims.Tests -nologo -v q
        start_services
        load_db tests/Lims.Tests/App.config tests/Lims.Tests/testdata.sql
        # GridTests run apart: once System.Web has started in the test domain, Mono reads settings from web
        # configuration only, and the tests' App.config with its connection string is no longer seen.
        for tests in "-noclass GridTests" "-class GridTests"; do
            mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
                tests/Lims.Tests/bin/Debug/net48/Lims.Tests.dll -appdomains required -parallel none $tests
        done
        ;;
    *)
        echo "usage: ./lims.sh start|test" >&2
        exit 2
        ;;
esac
