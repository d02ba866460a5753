#!/bin/bash
# Builds the site and the stand-in gateway, starts the gateway, fastcgi-mono-server4 and nginx, and
# serves the site at http://127.0.0.1:8080/ until stopped; "./run.sh test" runs the tests instead
# and stops. What it started is stopped whatever the outcome.
set -e
cd "$(dirname "$0")"
dotnet build src/asp.net.csproj
dotnet build stubs/Gateway
trap 'kill $(jobs -p) 2>/dev/null; wait' EXIT
dotnet stubs/Gateway/bin/Debug/net10.0/Gateway.dll --contentRoot "$PWD/stubs/Gateway" &
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
nginx -c "$PWD/nginx.conf" -g 'daemon off;' &
for i in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/ && break; sleep 2; done
if [ "$1" = test ]; then dotnet test tests; else echo "Serving http://127.0.0.1:8080/"; wait; fi
