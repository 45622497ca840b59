#!/usr/bin/env bash
# Starts the shop server stand-in on 127.0.0.1 and the phone stand-in pointed at it; the server
# stops when the phone does. Commands are read from standard input: show, tap, type, pick, menu,
# back, wait, quit. PORT and DATA choose the server's port and data file.
set -e
cd "$(dirname "$0")/.."
port=${PORT:-5080}
data=${DATA:-stubs/ShopServer/shop.json}
dotnet build stubs/Phone/Phone.csproj -v q -nologo -clp:"ErrorsOnly;NoSummary" >&2
dotnet build stubs/ShopServer/ShopServer.csproj -v q -nologo -clp:"ErrorsOnly;NoSummary" >&2
dotnet stubs/ShopServer/bin/Debug/net10.0/ShopServer.dll "http://127.0.0.1:$port" "$data" >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll "http://127.0.0.1:$port/"
