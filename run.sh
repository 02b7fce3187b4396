#!/usr/bin/env bash
# Starts the server replacement on loopback and the app, with the hosts setting pointing at the
# server; stops the server when the app ends. The app's console reads commands from standard input.
set -euo pipefail
cd "$(dirname "$0")"
port="${PORT:-5080}"
mkdir -p .run
dotnet build App.slnx -nologo -v q >/dev/null
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --port "$port" >.run/server.log 2>&1 &
server=$!
trap 'kill "$server" 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do
    kill -0 "$server" 2>/dev/null || { cat .run/server.log; exit 1; }
    sleep 0.2
done
sed "s/127\.0\.0\.1:5080/127.0.0.1:$port/" stubs/hosts.txt >.run/hosts.txt
UNITY_HOSTS="$PWD/.run/hosts.txt" dotnet src/bin/Debug/net10.0/App.dll
