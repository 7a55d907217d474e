#!/usr/bin/env bash
# Builds EasyForecast and its tests, starts the stand-in server and runs the tests under Mono
# with the Russian culture and a virtual display.
set -e
cd "$(dirname "$0")"
dotnet build tests/EasyForecast.Tests -nologo -v q
PORT=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
export EF_UPDATES=$(mktemp -d)
cp stubs/server/updates/ver.txt "$EF_UPDATES"
python3 stubs/server/server.py "$PORT" 2>/dev/null &
SERVER=$!
trap 'kill $SERVER; rm -rf "$EF_UPDATES"' EXIT
sleep 1
DOTNET_CLI_UI_LANGUAGE=en LANG=ru_RU.UTF-8 http_proxy=http://127.0.0.1:$PORT xvfb-run -a dotnet test tests/EasyForecast.Tests --no-build
