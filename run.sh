#!/usr/bin/env bash
# Builds EasyForecast, starts the stand-in server and then the program under Mono with the Russian culture.
set -e
cd "$(dirname "$0")"
dotnet build EasyForecast -nologo -v q
PORT=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 stubs/server/server.py "$PORT" 2>/dev/null &
SERVER=$!
trap 'kill $SERVER' EXIT
sleep 1
cd EasyForecast/bin/Debug/net48
LANG=ru_RU.UTF-8 http_proxy=http://127.0.0.1:$PORT mono EasyForecast.exe
