#!/usr/bin/env bash
# Starts the GameServer stand-in on a loopback port, then the game's host pointed at it through http_proxy.
# Arguments go to the host: --prefs FILE, --press. Commands come on standard input.
set -e
cd "$(dirname "$0")"
port=${GAMESERVER_PORT:-5055}
dotnet build -v q --nologo stubs/GameServer >&2
dotnet build -v q --nologo example >&2
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls http://127.0.0.1:$port >/dev/null &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
http_proxy=http://127.0.0.1:$port dotnet example/bin/Debug/net10.0/Example.dll "$@"
