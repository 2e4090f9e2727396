#!/usr/bin/env bash
# Starts the job board stand-in on loopback, runs the example against it, then stops the stand-in.
# PORT (default 5080) picks the loopback port.
set -e
cd "$(dirname "$0")/.."
port=${PORT:-5080}
url=http://127.0.0.1:$port/
dotnet build -v q -nologo stubs/JobBoardService/JobBoardService.csproj
dotnet build -v q -nologo example/Example.csproj
dotnet stubs/JobBoardService/bin/Debug/net10.0/JobBoardService.dll --token demo-token --user ann:secret --urls "$url" &
service=$!
trap 'kill $service' EXIT
until (: > "/dev/tcp/127.0.0.1/$port") 2>/dev/null; do kill -0 $service; sleep 0.2; done
dotnet example/bin/Debug/net10.0/Example.dll "$url" demo-token ann secret
