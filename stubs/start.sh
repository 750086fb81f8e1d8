#!/usr/bin/env bash
# Starts the program: the storage stand-in, then the player (at the scene given, default Splash) with
# http_proxy pointing at it; standard input goes to the player. The server stops when the player ends.
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$top/stubs/Player/Player.csproj" -nologo -v q >/dev/null
dotnet build "$top/stubs/Storage/Storage.csproj" -nologo -v q >/dev/null
ready=$(mktemp)
dotnet "$top/stubs/Storage/bin/Debug/net10.0/Storage.dll" 0 "${CONTENT_VERSION:-1}" >"$ready" &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$ready"' EXIT
until grep -q listening "$ready"; do sleep 0.1; done
http_proxy="http://127.0.0.1:$(awk '{print $NF}' "$ready")" dotnet "$top/stubs/Player/bin/Debug/net10.0/Player.dll" "$@"
