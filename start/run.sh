#!/usr/bin/env bash
# Starts the game: builds it, starts the config server stand-in on 127.0.0.1:8087, and runs the game with
# http_proxy pointing at it; the game reads its commands from standard input.
set -e
cd "$(dirname "$0")/.."
dotnet build start/Start.csproj -nologo -v q >&2
dotnet build stubs/ConfigServer/ConfigServer.csproj -nologo -v q >&2
mono stubs/ConfigServer/bin/Debug/net48/ConfigServer.exe 8087 &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/8087) 2>/dev/null; do sleep 0.1; done
http_proxy=http://127.0.0.1:8087 UNITY_PLAYERPREFS=${UNITY_PLAYERPREFS:-playerprefs.txt} mono start/bin/Debug/net48/Start.exe
