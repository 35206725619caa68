#!/usr/bin/env bash
# bash run.sh build | start | test
set -e
cd "$(dirname "$0")"

build() {
    dotnet build src/Backend.csproj
}

case "$1" in
    build|test) build ;;
    *) echo "usage: bash run.sh build|start|test"; exit 2 ;;
esac
