#!/usr/bin/env bash
# The start command: builds the app and the phone stand-in, starts the stand-in web services on
# 127.0.0.1:8790, points the app's web requests at them through the proxy setting (http_proxy),
# and runs the phone stand-in program. Arguments go to it: [--fresh] [--pictures DIR] [FILE].
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
for project in stubs/PhoneHost/PhoneHost.csproj stubs/Services/Services.csproj; do
  dotnet build "$here/$project" -nologo >/tmp/huayin-build.log || { cat /tmp/huayin-build.log >&2; exit 1; }
done
dotnet "$here/stubs/Services/bin/Debug/net10.0/Services.dll" >&2 &
services=$!
trap 'kill $services 2>/dev/null' EXIT
for _ in $(seq 100); do (echo >/dev/tcp/127.0.0.1/8790) 2>/dev/null && break; sleep 0.1; done
http_proxy=http://127.0.0.1:8790 dotnet "$here/stubs/PhoneHost/bin/Debug/net10.0/PhoneHost.dll" "$@"
