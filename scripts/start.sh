#!/usr/bin/env bash
# Starts the database (scripts/db.sh), the stand-in replication service and FrontEnd.exe logged in to it:
#   scripts/start.sh [USER [PASS [--lang xx-XX]]]       (default admin admin: a user of the stand-in's settings)
# The stand-in's settings file is $REPLICATEUR_REGLAGES (default bin/Replicateur/replicateur.xml, port 3000);
# the stand-in reads this script's input (avis TETE message | expulse RAISON, e.g. «avis FREEMSG Bonjour») and
# stops when FrontEnd.exe ends. Needs an X display (e.g. xvfb-run -a scripts/start.sh).
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/db.sh
dotnet build stubs/Replicateur/Replicateur.csproj -v q -nologo >/dev/null
dotnet build FrontEnd/FrontEnd.csproj -v q -nologo >/dev/null
reglages=${REPLICATEUR_REGLAGES:-bin/Replicateur/replicateur.xml}
port=$(sed -n 's#.*<Port>\(.*\)</Port>.*#\1#p' "$reglages")
mono bin/Replicateur/Replicateur.exe "$reglages" <&0 &
service=$!
trap 'kill $service 2>/dev/null' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null && break; sleep 0.2; done
user=${1:-admin}; pass=${2:-admin}; shift $(( $# < 2 ? $# : 2 ))
# No X input method: with one, Mono's key lookup (Xutf8LookupString) crashed the program on the keys that
# windows send themselves (e.g. «Créer» in Réservations), under Xvfb + openbox with LANG=C.UTF-8.
export MONO_WINFORMS_XIM_STYLE=disabled
mono bin/FrontEnd/FrontEnd.exe "host=127.0.0.1" "port=$port" "user=$user" "pass=$pass" "$@"
