#!/usr/bin/env bash
# Starts two monitor stand-ins (127.0.0.2 and 127.0.0.3), runs the example against them, stops them.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/MonitorStandIn -v q -nologo >/dev/null
dotnet build example -v q -nologo >/dev/null
log=$(mktemp)
dotnet stubs/MonitorStandIn/bin/Debug/net10.0/MonitorStandIn.dll \
  --monitor '127.0.0.2,AA:BB:CC:DD:EE:02,GP4_FHD_32,03.01.05,1;2;2' \
  --monitor '127.0.0.3,AA:BB:CC:DD:EE:03,GP4_UHD_43,04.00.01' >"$log" </dev/null &
standins=$!
trap 'kill $standins 2>/dev/null' EXIT
for _ in $(seq 50); do [ "$(grep -c 'monitor stand-in' "$log")" -eq 2 ] && break; sleep 0.2; done
cat "$log"
SIGNAGE_SEARCH_ADDRESS=127.0.0.2,127.0.0.3 dotnet example/bin/Debug/net10.0/SignageMonitorExample.dll \
  127.0.0.2,AA:BB:CC:DD:EE:02,GP4_FHD_32 127.0.0.3,AA:BB:CC:DD:EE:03,GP4_UHD_43
